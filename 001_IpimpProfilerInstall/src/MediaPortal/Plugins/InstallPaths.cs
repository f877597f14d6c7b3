using System;
using System.IO;
using Microsoft.Win32;

namespace MediaPortal.Plugins
{
	/// <summary>
	/// The folders of the MediaPortal installation. A folder that is not found stays "NOT_DEFINED".
	/// </summary>
	public class InstallPaths
	{
		public string TV_PROGRAM_FOLDER = "NOT_DEFINED";
		public string MP_USER_FOLDER = "NOT_DEFINED";

		public InstallPaths()
		{
			string userfolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\Team MediaPortal\MediaPortal";
			if (Directory.Exists(userfolder))
			{
				MP_USER_FOLDER = userfolder;
			}
		}

		/// <summary>
		/// Reads the TV Server's install folder from its uninstall entry in the registry.
		/// </summary>
		public void GetInstallPaths()
		{
			string tvfolder = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MediaPortal TV Server", "InstallPath", null) as string;
			if (tvfolder != null && Directory.Exists(tvfolder))
			{
				TV_PROGRAM_FOLDER = tvfolder;
			}
		}
	}
}
