/*
 * Entry point of the installer. It quits if another process with its name is running and reads an
 * optional install or uninstall argument. It then finds the license file in the working folder or
 * the user installer folder, shows the license form, and shows the setup form after it closes.
 */
namespace IpimpProfiler
{
	using System;
	using ShowLicense;
	using MediaPortal.Plugins;
	using System.Windows.Forms;
	using IpimpProfilerInstall;
	using System.IO;
	using System.IO.Compression;
	using System.Diagnostics;
	using IWshRuntimeLibrary;
	
	static class Install
	{
		[STAThread]
		static void Main(string[] args)
		{
			Process currentProcess = Process.GetCurrentProcess();
			Process[] procCol = Process.GetProcessesByName(currentProcess.ProcessName);
			int processCount = procCol.Length;

			// The count includes this process, so above one means another copy runs.
			if (processCount > 1)
			{
				return;
			}
			
			bool installflag = false;
			bool uninstallflag = false;
            // The match ignores case; any other or missing argument leaves both flags false.
            if (args.Length == 1 && args[0].ToLower() == "install")
            {
            	installflag = true;
            }
            else if (args.Length == 1 && args[0].ToLower() == "uninstall")
            {
            	uninstallflag = true;
            }
            InstallPaths pathInstall = new InstallPaths();
            
				//check we have a valid license file	
			string licenseFile = "license.txt";
			if (!File.Exists(licenseFile))
			{
				licenseFile = pathInstall.MP_USER_FOLDER +  @"\Installer\IpimpProfiler\license.txt";
				if (!File.Exists(licenseFile))
				{
					MessageBox.Show("License file license.txt not found - aborting installation", "Installation Error");
					return;
				}
			}
			
			Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new License(licenseFile));
            Application.Run(new InstallSetup(installflag, uninstallflag));
		}
	}
}
