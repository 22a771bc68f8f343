using System;
using System.IO;

namespace Alnotor
{
	/// <summary>
	/// Журнал: каждая запись со временем дописывается в один файл во временной папке
	/// </summary>
	public static class Log
	{
		private static readonly object sync = new object();

		private static readonly string fileName = Path.Combine(Path.GetTempPath(), "Alnotor.log");

		public static void Write(string message)
		{
			lock (sync)
			{
				File.AppendAllText(fileName, DateTime.Now + " " + message + Environment.NewLine);
			}
		}

		public static void Write(Exception exception)
		{
			Write(exception.ToString());
		}
	}
}
