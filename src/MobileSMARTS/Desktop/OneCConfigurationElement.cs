/*
 * Builds the list of available 1C configuration descriptions from 1CConfigs.xml. It reads the copy
 * in the given folder when one exists and the copy embedded in the assembly otherwise. Each child
 * of the root Configs element becomes one OneCConfigurationElement, with its nested Support
 * entries, provided it carries both a name and an id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Alnotor.MobileSMARTS.Desktop
{
	public class OneCConfigurationElement
	{
		public OneCConfigurationElement()
		{
			SupportTypes = new List<SupportedTypes>();
			// Matches the parser's default, so an element built here and one parsed without a
			// BatchSupport attribute agree.
			BatchSupport = true;
		}

		private const string configName = "1CConfigs.xml";

		public string ID { get; set; }

		public string Name { get; set; }

		public string OneCConfigName { get; set; }

		public string OneCConfigVersion { get; set; }

		public string MainFilePath { get; set; }

		public string SettingsFile { get; set; }

		public bool OnlineSupport { get; set; }

		public bool BatchSupport { get; set; }

		public List<SupportedTypes> SupportTypes { get; set; }

		public static List<OneCConfigurationElement> GetAvaliableList(string folder)
		{
			var elements = new List<OneCConfigurationElement>();
			// Picks the first embedded resource whose name contains the file name, since embedded
			// resource names carry a namespace prefix.
			string configStreamName = typeof (OneCConfigurationElement).Assembly.GetManifestResourceNames().FirstOrDefault(x => x.Contains(configName));
			var fileName = Path.Combine(folder, configName);
			// FileShare.ReadWrite lets the file be read while another process holds it open for
			// writing.
			using (Stream xmlStream = File.Exists(fileName) ? File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) : typeof(OneCConfigurationElement).Assembly.GetManifestResourceStream(configStreamName))
			{
				var doc = new XmlDocument();
				// With no resolver, external DTDs or entities referenced by the document are not
				// fetched.
				doc.XmlResolver = null;
				doc.Load(xmlStream);
				// A document without a root "Configs" element leaves configs null and the loop
				// throws.
				var configs = doc["Configs"];
				foreach (XmlNode config in configs.ChildNodes)
				{
					var element = new OneCConfigurationElement();
					XmlAttribute attr = config.Attributes["name"];
					// An entry lacking a non-empty name or id is skipped without error; optional
					// string attributes that are left out stay null.
					if (attr != null && !string.IsNullOrEmpty(attr.Value))
					{
						element.Name = attr.Value;
						attr = config.Attributes["id"];
						if (attr != null && !string.IsNullOrEmpty(attr.Value))
						{
							element.ID = attr.Value;

							attr = config.Attributes["MainFilePath"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								element.MainFilePath = attr.Value;
							}
							attr = config.Attributes["OneCConfigName"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								element.OneCConfigName = attr.Value;
							}
							attr = config.Attributes["OneCConfigVersion"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								element.OneCConfigVersion = attr.Value;
							}
							attr = config.Attributes["SettingsFile"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								element.SettingsFile = attr.Value;
							}
							attr = config.Attributes["OnlineSupport"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								// Case-sensitive: only "True" turns this on, so "true" or "1" give
								// false.
								element.OnlineSupport = attr.Value == "True";
							}
							else
							{
								element.OnlineSupport = false;
							}
							attr = config.Attributes["BatchSupport"];
							if (attr != null && !string.IsNullOrEmpty(attr.Value))
							{
								// The reverse default: only the exact text "False" turns batch
								// support off, while "false" or "0" leave it on.
								element.BatchSupport = attr.Value != "False";
							}
							else
							{
								element.BatchSupport = true;
							}

							foreach (XmlNode t in config.ChildNodes)
							{
								// Only children named Support count. The element text becomes the
								// type name, and TemplateName stays null when absent.
								if (t != null && t.Name == "Support")
								{
									var type = new SupportedTypes();
									attr = t.Attributes["TemplateName"];
									if (attr != null && !string.IsNullOrEmpty(attr.Value))
									{
										type.TemplateName = attr.Value;
									}
									type.Name = t.InnerText;
									element.SupportTypes.Add(type);
								}
							}
							elements.Add(element);
						}
					}
				}
			}
			return elements;
		}
	}

	public class SupportedTypes
	{
		public string Name { get; set; }

		public string TemplateName { get; set; }
	}
}
