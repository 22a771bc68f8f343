/*
 * Holds the path, class GUID and class name of the driver DLL. It persists them as XML with
 * XmlSerializer in Common\EasySwitchSettings.xml under the machine-wide application data folder.
 * Loading falls back to a default instance when the file can't be read, and saving logs failures
 * instead of throwing.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Alnotor.Opticon.PassthroughDriver
{
   
    /// <summary>
    /// Only the three public fields are written to XML; a field missing from the file keeps its
    /// initializer value after deserialization.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Any failure, such as a missing file or malformed XML, is logged and returned as null
        /// rather than thrown.
        /// </summary>
        public static Settings Load(string filename)
        {
            try
            {
				XmlSerializer x = new XmlSerializer(typeof(Settings));
                using (XmlReader xmlReader = XmlReader.Create(filename))
                {
                    return (Settings)x.Deserialize(xmlReader);
                }
            }
            catch (Exception exception )
            {
                Log.Write("Ошибка десериализации из файла "+ filename);
                Log.Write(exception);
                return null;
            }
        }

        public void Save(string filename)
        {
            try
            {
				XmlSerializer x = new XmlSerializer(typeof(Settings));
                // XmlWriter.Create replaces any existing file at this path.
                using (XmlWriter xmlWriter = XmlWriter.Create(filename))
                {
                    x.Serialize(xmlWriter, this);
                }
            }
            catch (Exception exception)
            {
                Log.Write("Ошибка сериализации в файл "+ filename);
                Log.Write(exception);
            }
        }

        #region properties
        /// <summary>
        /// Имя файла
        /// </summary>
		public string FileName = @"C:\Program Files (x86)\ATOL\Drivers8\Bin_Free\Pdx1c.dll";

		/// <summary>
		/// GUID класса PDX
		/// </summary>
		public string Guid = "A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE";

		/// <summary>
		/// Имя класса
		/// </summary>
		public string ClassName = "Addon.PDX45";
        #endregion

        internal static Settings Load()
        {
            Settings settings = Settings.Load(Path.Combine(Path.Combine(AlnotorFolder, "Common"), "EasySwitchSettings.xml"));
            if (settings == null) // no saved settings
            {
                // Falls back to the field initializers' defaults; Load(filename) has already
                // logged why the file couldn't be used.
                settings = new Settings();
            }
            return settings;
        }

        internal void Save()
        {
            this.Save(Path.Combine(Path.Combine(AlnotorFolder, "Common"), "EasySwitchSettings.xml"));
        }

        public static string AlnotorFolder
        {
            get
            {
                // Shared by all users rather than per-user, so every account sees the same
                // settings file.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Alnotor");
            }
        }
    }
}
