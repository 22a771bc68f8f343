/*
 * Exercises the driver switch helper against the machine's registry, the batch files in the
 * install folder and the shared settings folder. Each test arranges the registry through
 * RegisterOriginalDriver or direct writes, calls the shared singleton, and then checks the
 * installed checks, the saved settings or the uninstall batch text. All tests share this state, so
 * the assembly attribute in SettingsTests runs them one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using Alnotor.Infrastructure;
using Alnotor.Install;
using Alnotor.Opticon.PassthroughDriver;

using Microsoft.Win32;

using Xunit;

namespace Alnotor.Tests
{
	public class EasySwitchHelperTests
	{
		private const string NewClsid = "{349988BC-2594-46CF-BE83-1F09C25617F0}";

		private const string OldClsid = "{A26A3C20-9DC9-11D3-9DB9-0000E8DBEDCE}";

		private readonly EasySwitchHelper helper = EasySwitchHelper.Instance;

		private static readonly string installDir = Path.Combine(FolderInfo.GetPlatformInstallDir(), "EasySwitch");

		private readonly string uninstallBat = Path.Combine(installDir, EasySwitchHelper.UninstallBatFile);

		/// <summary>
		/// Registers the original driver's file, in a new folder, and clears Addin.PDX45: Mono keeps
		/// each key that the process has read and never sees the batch files' writes to it after.
		/// </summary>
		private static string RegisterOriginalDriver(bool fileExists = true)
		{
			// The random folder gives each call its own path, so a call with fileExists false
			// names a file that is surely absent.
			var dll = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Pdx1c.dll");
			if (fileExists)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(dll));
				File.WriteAllText(dll, "");
			}
			// The empty value name writes the key's default value, which is where the driver's
			// file path is expected to be read from.
			Registry.SetValue(@"HKEY_CLASSES_ROOT\WOW6432Node\CLSID\" + OldClsid + @"\InprocServer32", "", dll);
			// Passing false keeps the delete from throwing when the key is not there.
			Registry.ClassesRoot.DeleteSubKeyTree("Addin.PDX45", false);
			return dll;
		}

		[Fact]
		public void AddinClsidTellsWhichDriverIsInstalled()
		{
			// The default value of Addin.PDX45\CLSID alone decides which check is true: the new
			// CLSID makes newDriverInstalled true, the old one makes oldDriverInstalled true.
			Registry.SetValue(@"HKEY_CLASSES_ROOT\Addin.PDX45\CLSID", "", NewClsid);
			Assert.True(helper.newDriverInstalled());
			Assert.False(helper.oldDriverInstalled());

			Registry.SetValue(@"HKEY_CLASSES_ROOT\Addin.PDX45\CLSID", "", OldClsid);
			Assert.False(helper.newDriverInstalled());
			Assert.True(helper.oldDriverInstalled());

			// Without the key, both checks are expected to be false.
			Registry.ClassesRoot.DeleteSubKeyTree("Addin.PDX45");
			Assert.False(helper.newDriverInstalled());
			Assert.False(helper.oldDriverInstalled());
		}

		[Fact]
		public void InstallSavesTheOriginalDriverAndRegistersTheNewOne()
		{
			var dll = RegisterOriginalDriver();

			Assert.Equal(dll, helper.FindOldDriver());
			helper.InstallNewDriver(new AppInstance());
			// The second install checks that repeating it does no harm: the saved file name stays
			// the original, and the single match below shows the regsvr32 line for the original
			// folder is not added twice.
			helper.InstallNewDriver(new AppInstance());

			Assert.Equal(dll, Settings.Load(Path.Combine(Settings.AlnotorFolder, "Common", "EasySwitchSettings.xml")).FileName);
			Assert.Single(Regex.Matches(File.ReadAllText(uninstallBat), "regsvr32 " + Regex.Escape(Path.GetDirectoryName(dll))));
			Assert.True(helper.newDriverInstalled());
		}

		[Fact]
		public void RemoveRegistersTheOriginalDriverAgain()
		{
			RegisterOriginalDriver();
			helper.InstallNewDriver(new AppInstance());

			helper.RemovenewDriver();

			Assert.True(helper.oldDriverInstalled());
		}

		[Fact]
		public void InstallWithoutOriginalDriverThrowsAndRunsNothing()
		{
			RegisterOriginalDriver(false);
			// The batch text is read first, so the final assert can prove a failed install leaves
			// it untouched.
			var uninstallText = File.ReadAllText(uninstallBat);

			// Assert.Throws needs exactly Exception, not a subclass, so the helper must throw the
			// base type when the file is missing.
			Assert.Throws<Exception>(() => helper.InstallNewDriver(new AppInstance()));

			Assert.False(helper.newDriverInstalled());
			Assert.Equal(uninstallText, File.ReadAllText(uninstallBat));
		}

		[Fact]
		public void RunBatFileOfMissingFileLogsIt()
		{
			// The message box waits for a click: a timer closes it from inside its modal loop.
			var timer = new Timer { Interval = 500 };
			// ToList copies the open forms first, because closing a form changes
			// Application.OpenForms during the loop.
			timer.Tick += (sender, e) => Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
			timer.Start();

			helper.RunBatFile("missing.bat");

			timer.Stop();
			// The logged path joins the install folder with the name given, so RunBatFile resolves
			// relative names against that folder.
			Assert.Contains("Не найден файл " + Path.Combine(installDir, "missing.bat"), SettingsTests.LogText());
		}
	}
}
