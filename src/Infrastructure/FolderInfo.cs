using System;

namespace Alnotor.Infrastructure
{
	public static class FolderInfo
	{
		/// <summary>
		/// Папка, в которую установлена запущенная программа
		/// </summary>
		public static string GetPlatformInstallDir()
		{
			return AppDomain.CurrentDomain.BaseDirectory;
		}
	}
}
