/*
 * Registers and unregisters a replacement COM driver by running batch files kept in an EasySwitch
 * folder under the platform install directory. It reads the registry to tell which driver
 * currently owns the Addin.PDX45 class. Installing first locates the previously registered driver
 * DLL and saves its path through Settings. It then appends a line that re-registers that DLL to
 * the uninstall batch file, and finally runs the install batch file. Each batch file runs elevated
 * and is awaited before the next step.
 */
#region

using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

using Alnotor.Infrastructure;
using Alnotor.Opticon.PassthroughDriver;

using Microsoft.Win32;

#endregion

namespace Alnotor.Install
{
	/// <summary>
	/// Обработка драйвера EasySwitch для Opticon
	/// </summary>
	public class EasySwitchHelper
	{
		#region fields

		/// <summary>
		/// Run by RemovenewDriver; updateUnistallInfo adds to this file a silent regsvr32 line for
		/// the earlier DLL.
		/// </summary>
		public const string UninstallBatFile = "deleteEasySwitch.bat";

		private const string InstallBatFile = "Зарегистрировать EasySwitch.bat";

		[DllImport("kernel32.dll", EntryPoint = "GetShortPathName", SetLastError = true)]
		private static extern int GetShortPathName(string pathName, StringBuilder shortName, int cbShortName);


		#endregion

		#region properties

		public static EasySwitchHelper Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new EasySwitchHelper();
				}
				return _instance;
			}
		}

		#endregion

		private static EasySwitchHelper _instance;

		#region methods

		/// <summary>
		/// Проверяет, зарегистрирован ли новый драйвер для работы в MS
		/// </summary>
		/// <returns></returns>
		public bool newDriverInstalled()
		{
			// True only for this exact CLSID string; when the key is missing, getCLSID yields null
			// and the result is false.
			return getCLSID() == "{349988BC-2594-46CF-BE83-1F09C25617F0}";
		}

		/// <summary>
		/// Получает CLSID из реестра.
		/// </summary>
		/// <returns>Возвращает CLSID драйвера, например, "{349988BC-2594-46CF-BE83-1F09C25617F0}"</returns>
		private string getCLSID()
		{
			return Registry.GetValue(@"HKEY_CLASSES_ROOT\Addin.PDX45\CLSID", "", "") as string;
		}

		/// <summary>
		/// Отменяет регистрацию нового драйвера
		/// </summary>
		public void RemovenewDriver()
		{
			RunBatFile(UninstallBatFile);
		}

		/// <summary>
		/// Запускает cmd, регистрирующий новый драйвер
		/// </summary>
		/// <param name="appInstance">Сведения о приложении, драйвер для которого регистрируем</param>
		public void InstallNewDriver(AppInstance appInstance)
		{
			// Order matters: CheckPaths overwrites settings.FileName with the found driver path
			// and saves it, and updateUnistallInfo then reads that path. If FindOldDriver throws,
			// no batch file runs.
			var settings = Settings.Load();
			CheckPaths(settings);
			updateUnistallInfo(settings.FileName);

			RunBatFile(InstallBatFile);
		}

		private void updateUnistallInfo(string fileName)
		{
			string installDir = Path.GetDirectoryName(fileName);

			StringBuilder shortName = new StringBuilder(300);
			// The short form keeps spaces out of the directory, which matters because it is
			// spliced unquoted into the regsvr32 line passed to appendText.bat. When nothing is
			// written to the buffer, the long directory is kept.
			GetShortPathName(installDir, shortName, shortName.Capacity);
			if (shortName.Length > 0)
				installDir = shortName.ToString();
			var currUninstallBat = Path.Combine(GetInstallDir(), UninstallBatFile);
			try
			{
				var text = File.ReadAllText(currUninstallBat);
				// Appends only when the directory is not already in the file, so repeated installs
				// add no duplicate lines.
				if (!text.Contains(installDir))
					RunBatFile("appendText.bat", "regsvr32 " + installDir + @"\Pdx1c.dll /s");
			}
			catch (Exception exception)
			{
				// A missing or unreadable uninstall file reaches the caller of InstallNewDriver.
				// Failures of appendText.bat itself do not, because RunBatFile handles them.
				throw new InvalidOperationException("Не удалось прочитать файл " + currUninstallBat + ". Регистрация компонента не удалась.", exception);
			}
		}

		/// <summary>
		/// Запускает батник с названием batfile. Ну, либо любой другой файл в той же папке, что и батник.
		/// </summary>
		/// <param name="batfile"></param>
		/// <param name="parameters"></param>
		public void RunBatFile(string batfile, string parameters = "")
		{
			// Every failure, including a missing file, lands in the catch below, which shows and
			// logs it; callers never get an exception from here.
			try
			{
				var workingFolder = GetInstallDir();
				var registerBatch = Path.Combine(workingFolder, batfile);
				if (File.Exists(registerBatch))
				{
					var process = new Process();
					var startInfo = new ProcessStartInfo();
					startInfo.WindowStyle = ProcessWindowStyle.Normal;
					startInfo.FileName = registerBatch;
					startInfo.Arguments = parameters;
					// The runas verb asks Windows for elevation and only takes effect with
					// UseShellExecute set to true.
					startInfo.Verb = "runas";
					startInfo.UseShellExecute = true;
					startInfo.WorkingDirectory = workingFolder;

					process.StartInfo = startInfo;
					process.EnableRaisingEvents = true;

					process.Start();
					process.WaitForExit();
					process.Dispose();
				}
				else
				{
					throw new InvalidOperationException("Не найден файл " + registerBatch + ". Регистрация компонента не удалась.");
				}
			}
			catch (Exception exception)
			{
				MessageBox.Show(string.Format("{0}: {1}", exception.GetType(), exception.Message));

				Log.Write(exception);
			}
		}

		private void Process_Exited(object sender, EventArgs e)
		{
		}

		private static string GetInstallDir()
		{
			return Path.Combine(FolderInfo.GetPlatformInstallDir(), "EasySwitch");
		}
		#endregion

		private void CheckPaths(Settings settings)
		{
			string path = FindOldDriver();
			settings.FileName = path;
			settings.Save();
		}

		public string FindOldDriver()
		{
			// Reads the class's InprocServer32 path from the 32-bit registry view, then tries two
			// fixed locations. File.Exists is false for a null path, so a missing key just moves
			// on to the fallbacks.
			var path = Registry.GetValue(@"HKEY_CLASSES_ROOT\WOW6432Node\CLSID\{A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE}\InprocServer32", "", "") as string;
			if (!File.Exists(path))
			{
				path = @"C:\Program Files (x86)\ATOL\Drivers8\Bin_Free\pdx1c.dll";
			}
			if (!File.Exists(path))
			{
				path = @"D:\Program Files (x86)\ATOL\Drivers8\Bin_Free\pdx1c.dll";
			}
			if (!File.Exists(path))
			{
				throw new Exception("Не обнаружен оригинальный драйвер Mobile Logistics");
			}
			return path;

		}

		public bool oldDriverInstalled()
		{
			return getCLSID() == "{A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE}";
		}
	}
}
