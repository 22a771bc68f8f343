/*
 * Runs one command-line command against the helper singleton: configs lists each configuration in
 * the given folder with its support type names and returns, while install and remove switch the
 * registered driver and then print both installed checks. Any exception, including the one thrown
 * when no argument is given, is caught and only its message is printed.
 */
using System;

using Alnotor.Infrastructure;
using Alnotor.Install;
using Alnotor.MobileSMARTS.Desktop;

namespace Example
{
	/// <summary>
	/// Calls the library as its callers do: configs FOLDER, install or remove.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			var helper = EasySwitchHelper.Instance;
			try
			{
				if (args[0] == "configs")
				{
					foreach (var config in OneCConfigurationElement.GetAvaliableList(args[1]))
					{
						Console.WriteLine("{0} {1}: {2}", config.ID, config.Name, string.Join(", ", config.SupportTypes.ConvertAll(type => type.Name)));
					}
					return;
				}
				if (args[0] == "install")
				{
					Console.WriteLine("Original driver: " + helper.FindOldDriver());
					helper.InstallNewDriver(new AppInstance());
				}
				else if (args[0] == "remove")
				{
					helper.RemovenewDriver();
				}
				// Any other first argument skips both branches and reaches here, so it only
				// reports the current state.
				Console.WriteLine("New driver installed: {0}; original driver installed: {1}", helper.newDriverInstalled(), helper.oldDriverInstalled());
			}
			catch (Exception exception)
			{
				Console.WriteLine(exception.Message);
			}
		}
	}
}
