/*
 * Round-trips Settings through a file, and checks that Load of a missing or malformed file returns
 * null and writes the file's path to the shared log. LogText reads that log for these tests and
 * for the helper tests.
 */
using System.IO;

using Alnotor.Opticon.PassthroughDriver;

using Xunit;

// The tests share the log file, the registry and the settings folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Alnotor.Tests
{
	public class SettingsTests
	{
		/// <summary>
		/// The same temporary-folder path that Log writes to, so asserts see every entry appended
		/// so far.
		/// </summary>
		public static string LogText()
		{
			return File.ReadAllText(Path.Combine(Path.GetTempPath(), "Alnotor.log"));
		}

		[Fact]
		public void SaveThenLoadGivesBackTheValues()
		{
			var file = Path.GetTempFileName();
			new Settings { FileName = "/opt/pdx/Pdx1c.dll", Guid = "1-2", ClassName = "Addin.Test" }.Save(file);

			var settings = Settings.Load(file);

			Assert.Equal("/opt/pdx/Pdx1c.dll", settings.FileName);
			Assert.Equal("1-2", settings.Guid);
			Assert.Equal("Addin.Test", settings.ClassName);
		}

		[Fact]
		public void LoadOfMissingOrBrokenFileReturnsNullAndLogs()
		{
			var missing = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			var broken = Path.GetTempFileName();
			// The unclosed elements make the file malformed XML, so deserializing it fails.
			File.WriteAllText(broken, "<Settings><FileName>");

			Assert.Null(Settings.Load(missing));
			Assert.Null(Settings.Load(broken));
			// Contains is used because the log keeps growing across tests and runs, and each entry
			// is prefixed with a timestamp.
			Assert.Contains("Ошибка десериализации из файла " + missing, LogText());
			Assert.Contains("Ошибка десериализации из файла " + broken, LogText());
		}
	}
}
