/*
 * Runs an installer window that copies the IpimpProfiler release files into an existing iPiMP web
 * folder and can take them out again. The constructor finds the iPiMP folder, creates the profiler
 * data and backup folders under AllUsersProfile, and starts a short timer so that command-line
 * install or uninstall requests run once the form exists. install() checks the release folder and
 * the iPiMP web services version, backs up each iPiMP file it is about to replace, copies the new
 * files in and starts the setup program. uninstall() copies the backups back and deletes what
 * install added. Every step reports through textoutputdebug, which writes to Installer.log and to
 * the on-screen list, and both actions read the iPiMP path from the text box.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace IpimpProfilerInstall
{
    public partial class InstallSetup : Form
    {
        /// <summary>
        /// When true, buttonTVP_Click also shows the path it picked in a message box.
        /// </summary>
        private bool DEBUG = false;
        /// <summary>
        /// Set by the constructor from its uninstall argument. It is checked once by
        /// autoinstallation, and it also makes uninstall() skip its confirmation prompt.
        /// </summary>
        public bool UNINSTALL = false;
        /// <summary>
        /// Set by the constructor from its install argument. When true, autoinstallation runs
        /// install() without a click and then exits the application.
        /// </summary>
        public bool INSTALL = false;
              
        /// <summary>
        /// Each path starts as "NOT_DEFINED" and is filled in by the constructor or by
        /// install/uninstall. The same literal in the text box marks a folder that was not found.
        /// </summary>
        public string TV_PROGRAM_FOLDER = "NOT_DEFINED";
        public string MP_USER_FOLDER = "NOT_DEFINED";
        public string IPIMP_FOLDER = "NOT_DEFINED";
        /// <summary>
        /// Release folder holding Install.exe. install() sets it from the current directory or from
        /// the folder the user picks.
        /// </summary>
        public string INSTALL_FOLDER = "NOT_DEFINED";
        /// <summary>
        /// Receives copies of the iPiMP files before install overwrites them. uninstall() copies
        /// them back from here.
        /// </summary>
        public string IPIMPPROFILER_BACKUP_FOLDER = "NOT_DEFINED";
        /// <summary>
        /// Per-machine data folder for the profiler. The constructor creates it, install fills it
        /// from the release, and uninstall backs it up and deletes it.
        /// </summary>
        public string IPIMPPROFILER_FOLDER = "NOT_DEFINED";

        // Declare the timer.
        private System.Windows.Forms.Timer m_timer = null;

        /// <summary>
        /// Result codes of FileVersionComparison. Newer, Older and Equal come from ordering the two
        /// versions. The codes from 90 to 93 tell which argument was malformed: either it did not
        /// have four parts, or one of its parts was not a number.
        /// </summary>
        enum CompareFileVersion : int {
            Newer = 1,
            Older = -1,
            Equal = 0,
            Error = 89,
            Version1Error = 90,
            Version1String = 91,
            Version2Error = 92,
            Version2String = 93
        }

        //Install Paths
        MediaPortal.Plugins.InstallPaths instpaths = new MediaPortal.Plugins.InstallPaths();

        //Constructor
        public InstallSetup(bool installflag, bool uninstallflag)
        {
            // Must run first, because the code below writes to textBoxTVP, the check box and
            // listBox1.
            InitializeComponent();

            // The steps below pick the Program Files folder to search: the x86 one where it
            // exists, otherwise the plain one.
            string mpInstDir;
            //look if ProgramFiles(x86) Folder exists
            mpInstDir = String.Empty;
            // Exception may arise because      
            //there is no environment variable      
            //as ProgramFiles(x86) is normally on X64 systems only    
            try
            {
                // On a machine without this variable the call returns null rather than throwing.
                // The Length test below then throws, and its catch falls back to PROGRAMFILES.
                mpInstDir = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");
            }
            catch
            {
                // Only reached if reading the variable throws. In that case mpInstDir holds the
                // PROGRAMFILES value.
                mpInstDir = Environment.GetEnvironmentVariable("PROGRAMFILES");
            }
           
            try
             {
                // An empty but defined PROGRAMFILES(X86) is treated the same way as a missing one.
                if (mpInstDir.Length == 0)
                {
                    //X64 but with WOW6432 redirection
                    mpInstDir = Environment.GetEnvironmentVariable("PROGRAMFILES");
                }
            }
            catch
            {
                //X86
                mpInstDir = Environment.GetEnvironmentVariable("PROGRAMFILES");
            }
            
            // The default guess is the Program Files folder from above plus iPiMP, for example
            // "C:\Program Files (x86)\iPiMP".
            IPIMP_FOLDER = mpInstDir + "\\iPiMP";

            if (!Directory.Exists(IPIMP_FOLDER))
            {
                textoutputdebug("iPiMP standard installation not found - " +
                    "trying MediaPortal folder\n");

                // Fallback when the default folder is missing. After this call, instpaths supplies
                // the TV program folder and the MediaPortal user folder that are read next.
                instpaths.GetInstallPaths();

                textBoxTVP.Text = instpaths.TV_PROGRAM_FOLDER;
                // MP_USER_FOLDER is set only on this path. Otherwise it stays "NOT_DEFINED", and
                // the ReadMe button then builds its fallback path from that literal.
                TV_PROGRAM_FOLDER = textBoxTVP.Text;
                MP_USER_FOLDER = instpaths.MP_USER_FOLDER;
                // Goes two folders up from the TV program folder and into iPiMP. For example,
                // "X:\A\B\TV" becomes "X:\A\B\TV\..\..\iPiMP", which resolves to "X:\A\iPiMP".
                IPIMP_FOLDER = TV_PROGRAM_FOLDER + "\\..\\..\\iPiMP";
                textBoxTVP.Text = IPIMP_FOLDER;

            }

            // From here on the text box is the one place that holds the iPiMP path. install() and
            // uninstall() copy it back into IPIMP_FOLDER, so a path the user edits or browses to
            // wins over this detection.
            if (!Directory.Exists(IPIMP_FOLDER))
            {
                textBoxTVP.Text = "NOT_DEFINED";
            }
            else
            {
                textBoxTVP.Text = IPIMP_FOLDER;
            }

            //autostartcheckbox
            string startupfolder;
            // The current user's Startup folder. The auto-start shortcut is detected, created and
            // deleted here under the fixed name IpimpProfiler.lnk.
            startupfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            if (File.Exists(startupfolder + @"\IpimpProfiler.lnk"))
            {
                // Setting Checked raises CheckedChanged when the value changes. The handler then
                // finds the shortcut already present and does nothing, so loading the form does
                // not rewrite the link.
                checkBoxautostartsingleuser.Checked = true;
            }
            else
            {
                checkBoxautostartsingleuser.Checked = false;
            }

            if (Directory.Exists(IPIMP_FOLDER))
            {
                textoutputdebug("iPiMP installation detected - IpimpProfiler can be installed");
                textoutputdebug("Check the folder paths and click the Install button\n");
            }
            else
            {
                textoutputdebug("No installation has been detected - please select installation paths manually\n");
            }

            //create storage folder for profiler
            try
            {
                // Both folders sit under the all-users profile, for example
                // "C:\ProgramData\IpimpProfiler" and "C:\ProgramData\IpimpProfilerBackup". A
                // failure creating the first one skips the second, because both are in one try
                // block.
                IPIMPPROFILER_FOLDER = Environment.GetEnvironmentVariable("AllUsersProfile") + "\\IpimpProfiler";
                if (!Directory.Exists(IPIMPPROFILER_FOLDER))
                {
                    Directory.CreateDirectory(IPIMPPROFILER_FOLDER);
                    textoutputdebug("IpimpProfiler Folder " + IPIMPPROFILER_FOLDER + " created\n");
                }

                IPIMPPROFILER_BACKUP_FOLDER = Environment.GetEnvironmentVariable("AllUsersProfile") + "\\IpimpProfilerBackup";
                if (!Directory.Exists(IPIMPPROFILER_BACKUP_FOLDER))
                {
                    Directory.CreateDirectory(IPIMPPROFILER_BACKUP_FOLDER);
                    textoutputdebug("Backup Folder " + IPIMPPROFILER_BACKUP_FOLDER + " created\n");
                }
            }
            catch (Exception ex)
            {
                textoutputdebug("Could not create folder ");
                textoutputdebug("Exception message was: " + ex.Message + "\n");
            }

            //change ACL
            try
            {
                DirectoryInfo fs = new DirectoryInfo(IPIMPPROFILER_FOLDER);
                DirectorySecurity dsec = fs.GetAccessControl();

                string domain = Environment.GetEnvironmentVariable("USERDOMAIN");
                string user = Environment.GetEnvironmentVariable("UserName");

                // The account name is built from the USERDOMAIN and UserName environment
                // variables. If either variable is missing, the rule fails, and the catch below
                // logs the error.
                dsec.AddAccessRule(new FileSystemAccessRule(domain + "\\" + user,
                     FileSystemRights.FullControl,
                     InheritanceFlags.ObjectInherit,
                     PropagationFlags.None, AccessControlType.Allow));

                fs.SetAccessControl(dsec);

                textoutputdebug("Full access control enabled in iPiMP folder for user " + domain + "\\" + user + "\n");
            }
            catch (Exception ex)
            {
                textoutputdebug("Could not change ACL ");
                textoutputdebug("Exception message was: " + ex.Message + "\n");
            }

            // If both flags are passed, install wins and uninstall is ignored.
            if (installflag)
            {
                INSTALL = true;
            }
            else if (uninstallflag)
            {
                UNINSTALL = true;
            }

            // The install or uninstall flag is acted on from a 10 ms timer so the constructor can
            // finish and the form can be created first. The timer ticks on the UI thread once the
            // window runs, so the handler below may touch form controls.
            m_timer = new System.Windows.Forms.Timer();
            // The timer stays enabled after the first tick, but autoinstallation removes its own
            // handler, so later ticks do nothing.
            m_timer.Interval = 10;
            m_timer.Enabled = true;
            m_timer.Tick += new System.EventHandler(this.autoinstallation);
            
        }

        /// <summary>
        /// Runs on the first timer tick. It does nothing unless the constructor received an install
        /// or uninstall flag.
        /// </summary>
        public void autoinstallation(Object sender, EventArgs e)
        {

            if (m_timer != null)
            {
                // Removing a new delegate for the same method on the same instance detaches the
                // one added in the constructor. This is what makes the automatic action run only
                // once.
                m_timer.Tick -= new System.EventHandler(this.autoinstallation);
            }

            // install() still asks its Yes/No question and may open a folder browser, so automatic
            // installation is not silent. Sleep then blocks the UI thread for two seconds before
            // the application exits.
            if (INSTALL)
            {
                install();
                System.Threading.Thread.Sleep(2000);
                Application.Exit();
            }
            else if (UNINSTALL)
            {
                uninstall();
                System.Threading.Thread.Sleep(2000);
                Application.Exit();
            }
        }

        /// <summary>
        /// Lets the user point at uninst.exe inside the iPiMP folder, and derives the folder path
        /// from that file's path.
        /// </summary>
        private void buttonTVP_Click(object sender, EventArgs e)
        {
            //Change the file path
            string strFileName = "";
            // Used only in messages, as the name of the setting being changed.
            string strPath = "IPIMP_FOLDER";

            //Show the file name browser and get name into strFilename
            OpenFileDialog fileDlg = new OpenFileDialog();
            fileDlg.Filter = "uninst.exe|uninst.exe";
            fileDlg.Title = "Select the File uninst.exe in ..\\iPiMP";

            // If the dialog is cancelled, strFileName stays empty. File.Exists then fails and the
            // error branch below runs.
            if (fileDlg.ShowDialog() == DialogResult.OK) 
            {
                strFileName = fileDlg.FileName;
            }

            //test whether a valid file has been found
            if ( File.Exists(strFileName) && strFileName.Length > 11) 
            {
                strFileName = strFileName.Substring(0, strFileName.Length - 11);
            }
            else
            {
                MessageBox.Show("Error: File Path Folder for " + strPath + " was not found in openFileDialogPathProgram");
                // On any failure the text box is set to "NOT_DEFINED". Directory.Exists then fails
                // for it, so install does nothing with that value.
                strFileName = "NOT_DEFINED";
            }

            //DEBUG: FileName display
            if (DEBUG)
            {
                MessageBox.Show("New path " + strFileName + " found for " + strPath);
            }

            //Action from result
            textBoxTVP.Text = strFileName;
       }
            
        private void buttoninstall_Click(object sender, EventArgs e)
        {
            install();           
        }

        /// <summary>
        /// The whole installation runs on the UI thread, and the form is repainted only through
        /// listBox1.Update in the log calls. If the iPiMP folder does not exist, the method returns
        /// without a message or a log line.
        /// </summary>
        private void install()
        {
            //check target folder exists

            IPIMP_FOLDER = textBoxTVP.Text;

            // IPIMP_FOLDER now follows the text box, so the shortcut handler and uninstall also
            // use this path afterwards.
            if (Directory.Exists(IPIMP_FOLDER))
            {
                DialogResult installIpimpProfiler = MessageBox.Show(
                    "Do you want to install IpimpProfiler?\nYes is recommended "
                    , "IpimpProfiler Installation"
                    , MessageBoxButtons.YesNo
                    , MessageBoxIcon.Question
                    , MessageBoxDefaultButton.Button1);

                switch (installIpimpProfiler)
                {
                    case DialogResult.Yes:

                        textoutputdebug("Installing IpimpProfiler in ");
                        textoutputdebug(IPIMP_FOLDER + "\n");
                        textoutputdebug("and " + IPIMPPROFILER_FOLDER + "\n");
                        
                        // The release folder is recognised by the Install.exe file inside it.
                        // Files are copied from INSTALL_FOLDER and its iPiMP and IpimpProfiler
                        // subfolders.
                        INSTALL_FOLDER = Environment.CurrentDirectory;
                        textoutputdebug("Current folder is " + INSTALL_FOLDER + "\n");

                        //check whether current folder is a valid release folder
                        
                        if (File.Exists(INSTALL_FOLDER + "\\Install.exe"))
                        {
                            //all is fine - continue Installation
                        }
                        else
                        {
                            //look for another folder
                            //ask for folder of extracted download
                            FolderBrowserDialog fd = new FolderBrowserDialog();

                            fd.Description = "Select Extracted IpimpProfiler Release Folder (Contains Install.exe)";
                            fd.ShowNewFolderButton = false;
                            // If the user cancels or picks a folder without Install.exe, the
                            // method returns before any file is touched.
                            if (fd.ShowDialog() == DialogResult.OK)
                            {
                                if (File.Exists(fd.SelectedPath + "\\Install.exe"))
                                {
                                    // Changing the current directory also moves relative paths.
                                    // Installer.log is written there from now on, and the ReadMe
                                    // button looks for IpimpProfiler.pdf there.
                                    Environment.CurrentDirectory = fd.SelectedPath;
                                    INSTALL_FOLDER = fd.SelectedPath;
                                }
                                else
                                {
                                    textoutputdebug("Install.exe does not exist in the selected folder " +
                                        "\naborting installation\n" + fd.SelectedPath + "\n");
                                    return;
                                }
                            }
                            else
                            {
                                textoutputdebug("User selected invalid TvWishList folder or canceled " +
                                    "\n aborting installation\n");
                                return;
                            }
                        }

                        // These two strings are used only in the catch message below. Nothing in
                        // between changes them.
                        string mpVersion = "Unknown Error - aborting";
                        string mpVersionInfo = "";

                        //check iPiMP version -----------------------------------------------------------

                        
                        if (!File.Exists(IPIMP_FOLDER + "\\Aspx\\bin\\uWiMPMPWebServices.dll"))
                        {
                            // iPiMP is recognised by its web services DLL. The same DLL provides
                            // the version checked next.
                            textoutputdebug("Error: No iPiMP Version installed - aborting\n");
                            return;
                        }

                        try
                        {
                            // Any exception from here to the end of the copying lands in the catch
                            // below. That stops the remaining steps but leaves files that were
                            // already copied in place.
                            FileVersionInfo ipimpVersionInfo = FileVersionInfo.GetVersionInfo(IPIMP_FOLDER + "\\Aspx\\bin\\uWiMPMPWebServices.dll");

                            if (FileVersionComparison(ipimpVersionInfo.FileVersion, "5.1.0.0") == (int)CompareFileVersion.Older)
                            {

                                textoutputdebug("Error: Old iPiMP Version installed - update to 5.1.0 first\n");
                                return;
                            }

                            textoutputdebug("iPiMP version check completed\n");

                            //Everything's fine at last - let's go

                            //stop Profiler in case it is running
                            stopIpimpprofiler();

                            // Backup files that differ from the release. Over an earlier profiler
                            // install the backup already holds the originals and is kept.
                            bool overwritebackup = !Directory.Exists(IPIMP_FOLDER + "\\Utilities\\IpimpProfiler");

                            // A file is backed up only when its size differs from the release
                            // copy. equalfilesize also returns false when either file is missing,
                            // so a missing file still triggers a backup attempt.
                            if (!equalfilesize(INSTALL_FOLDER + "\\iPiMP\\Aspx\\bin\\uWiMPMPWebServices.dll",
                                IPIMP_FOLDER + "\\Aspx\\bin\\uWiMPMPWebServices.dll"))
                            {
                                // Copies only the named file into the backup folder. With
                                // overwritebackup false, a backup that already exists is kept as
                                // it is.
                                DirectoryCopy(IPIMP_FOLDER + "\\Aspx\\bin",
                                IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin", "uWiMPMPWebServices.dll", overwritebackup, false, false);
                            }


                            if (!equalfilesize(INSTALL_FOLDER + "\\iPiMP\\Aspx\\bin\\uWiMPweb.dll",
                                IPIMP_FOLDER + "\\Aspx\\bin\\uWiMPweb.dll"))
                            {
                                DirectoryCopy(IPIMP_FOLDER + "\\Aspx\\bin",
                                IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin", "uWiMPweb.dll", overwritebackup, false, false);
                            }

                            if (!equalfilesize(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone\\Scripts\\functions.js",
                                IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts\\functions.js"))
                            {
                                DirectoryCopy(IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts",
                                IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone\\Scripts", "functions.js", overwritebackup, false, false);
                            }

                            if (!equalfilesize(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone\\Default.aspx",
                                IPIMP_FOLDER + "\\Aspx\\iPhone\\Default.aspx"))
                            {
                                DirectoryCopy(IPIMP_FOLDER + "\\Aspx\\iPhone",
                                IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone", "Default.aspx", overwritebackup, false, false);
                            }

                            //recursively backup subfolders and files from profiler if exists
                            if (Directory.Exists(IPIMPPROFILER_FOLDER))
                            {
                                // Recursive copy of the current profiler data that overwrites
                                // earlier copies. The backup then mirrors the data as it was just
                                // before this install.
                                DirectoryCopy(IPIMPPROFILER_FOLDER,
                                    IPIMPPROFILER_BACKUP_FOLDER + "\\IpimpProfiler", "*", true, false, true);
                            }

                            //backup config.xml.org if not exists
                            if (!File.Exists(IPIMP_FOLDER + "\\Aspx\\config.xml.org"))
                            {
                                // Made only once, so a later install never replaces the first
                                // saved config.xml. File.Copy without the overwrite flag throws if
                                // the target exists, which the Exists test prevents. A missing
                                // config.xml throws into the catch and stops the install here.
                                File.Copy(IPIMP_FOLDER + "\\Aspx\\config.xml",
                                    IPIMP_FOLDER + "\\Aspx\\config.xml.org");
                            }
                      
                            // copy all relevant DLLs to iPiMP folder
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\bin",
                                    IPIMP_FOLDER + "\\Aspx\\bin",
                                    "uWiMPMPWebServices.dll", true, false, false);

                            // Like every overwriting copy here, it skips a target that is
                            // read-only, hidden or system, and logs only errors because verbose is
                            // false.
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\bin",
                                    IPIMP_FOLDER + "\\Aspx\\bin",
                                    "uWiMPweb.dll", true, false, false);
                            
                            // copy all relevant files for iPiMP_Profiler

                            // copy the Default iPhone page
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone",
                                    IPIMP_FOLDER + "\\Aspx\\iPhone",
                                    "Default.aspx", true, false, false);

                            // functions.js replaces the iPiMP copy that was backed up above.
                            // ProfilerClient.js, copied next, is new, and uninstall deletes it.
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone\\Scripts",
                                IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts",
                                "functions.js", true, false, false);

                            // The Profiler page folder is copied recursively with every file, and
                            // uninstall deletes it as a whole.
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone\\Scripts",
                                IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts",
                                "ProfilerClient.js", true, false, false);
                            
                            // copy the Profiler folder in iPhone
                            DirectoryCopy(INSTALL_FOLDER + "\\iPiMP\\Aspx\\iPhone\\Profiler",
                                IPIMP_FOLDER + "\\Aspx\\iPhone\\Profiler",
                                "*", true, false, true);

                            // copy all releveant files to Utilites Folder

                            DirectoryCopy(INSTALL_FOLDER,
                                IPIMP_FOLDER + "\\Utilities\\IpimpProfiler",
                                "IpimpProfiler.exe", true, false, false);

                            
                            // The setup program is copied next to IpimpProfiler.exe. The shortcut
                            // and startIpimpprofilersetup both expect to find it in this Utilities
                            // folder.
                            DirectoryCopy(INSTALL_FOLDER,
                                IPIMP_FOLDER + "\\Utilities\\IpimpProfiler",
                                "IpimpProfilerSetup.exe", true, false, false);

                            // copy the additional configuration files to the IpimpProfiler user folder
                            DirectoryCopy(INSTALL_FOLDER + "\\IpimpProfiler",
                            IPIMPPROFILER_FOLDER,
                            "*", true, false, true);


                            //start IpimpProfiler
                            //easiest by starting Setup without any parameters
                            startIpimpprofilersetup();

                            // Reaching this line means no exception was thrown. Individual file
                            // copy errors inside DirectoryCopy are logged but do not stop this
                            // message.
                            textoutputdebug("Plugin installation succeeded\n");
                            
                        }

                        catch (Exception exception)
                        {
                            // mpVersion still holds its initial text here, so the log always shows
                            // that text followed by the exception message.
                            textoutputdebug("Install Error: " + mpVersion + mpVersionInfo);
                            textoutputdebug("Exception message was:\n" + exception.Message + "\n");
                        }   // end Catch

                        break;

                    // MessageBoxButtons.YesNo can only return Yes or No, so these two cases cover
                    // every answer.
                    case DialogResult.No:

                        textoutputdebug("Installation aborted by user\n");
                        break;
                }
            }
        }   //  function install

        /// <summary>
        /// Starts the installed setup program from its Utilities folder with no arguments. A start
        /// failure is logged and the installation is not undone.
        /// </summary>
        private void startIpimpprofilersetup()
        {
            textoutputdebug("Starting IpimpProfilerSetup\n");

            Process p = new Process();
            ProcessStartInfo pi = new ProcessStartInfo();
            // The working directory is set to the program's own folder, so relative paths used by
            // the started program resolve there.
            pi.FileName = IPIMP_FOLDER + "\\Utilities\\IpimpProfiler\\IpimpProfilerSetup.exe";
            pi.WorkingDirectory = IPIMP_FOLDER + "\\Utilities\\IpimpProfiler";

            p.StartInfo = pi;
            try
            {
                p.Start();
            }
            catch (Exception exception)
            {
                    textoutputdebug("Error in starting " + pi.FileName +
                        "\nException message is \n" + exception.Message +
                        "\n");
            }
        }

        /// <summary>
        /// Ends every running process named IpimpProfiler so that its files can be overwritten or
        /// deleted. No wait for exit follows the Kill calls.
        /// </summary>
        private void stopIpimpprofiler()
        {
            textoutputdebug("Stopping IpimpProfiler\n");

            Process[] proclist = Process.GetProcessesByName("IpimpProfiler");
            foreach (Process aprocess in proclist)
            {
                aprocess.Kill();
            }
        }

        private void buttonExit_Click(object sender, EventArgs e)
        {
            Application.Exit();
        }

        /// <summary>
        /// Returns a CompareFileVersion value as an int, describing version1 relative to version2.
        /// Both strings must have exactly four dot-separated integer parts. version1 is validated
        /// fully before version2, so when both are malformed the Version1 code is returned.
        /// </summary>
        private int FileVersionComparison(string version1, string version2)
        {
            string[] stringversion1Array = version1.Split('.');

            // For example, "5.1.0" has three parts and returns Version1Error (90) without version2
            // being looked at.
            if (stringversion1Array.Length != 4)
            {
                //error
                return (int)CompareFileVersion.Version1Error;
            }
            for (int vi1 = 0; vi1 < stringversion1Array.Length; vi1++)
            {
                try
                {
                    // The value is discarded; this call only checks that the part parses. A part
                    // such as "0a" makes Convert throw, which gives Version1String (91).
                    System.Convert.ToInt32(stringversion1Array[vi1]);
                }
                catch
                {
                    return (int)CompareFileVersion.Version1String;
                }
            }

            string[] stringversion2Array = version2.Split('.');

            if (stringversion2Array.Length != 4)
            {
                //error
                return (int)CompareFileVersion.Version2Error;
            }
            for (int vi2 = 0; vi2 < stringversion2Array.Length; vi2++)
            {
                try
                {
                    System.Convert.ToInt32(stringversion2Array[vi2]);
                }
                catch
                {
                    return (int)CompareFileVersion.Version2String;
                }
            }

            if (System.Convert.ToInt32(stringversion1Array[0]) > System.Convert.ToInt32(stringversion2Array[0]))
            {
                return (int)CompareFileVersion.Newer;

            }
            else if (System.Convert.ToInt32(stringversion1Array[0]) < System.Convert.ToInt32(stringversion2Array[0]))
            {
                return (int)CompareFileVersion.Older;

            }
            else if (System.Convert.ToInt32(stringversion1Array[1]) > System.Convert.ToInt32(stringversion2Array[1]))
            {
                return (int)CompareFileVersion.Newer;

            }
            else if (System.Convert.ToInt32(stringversion1Array[1]) < System.Convert.ToInt32(stringversion2Array[1]))
            {
                return (int)CompareFileVersion.Older;
            }
            else if (System.Convert.ToInt32(stringversion1Array[2]) > System.Convert.ToInt32(stringversion2Array[2]))
            {
                return (int)CompareFileVersion.Newer;

            }
            else if (System.Convert.ToInt32(stringversion1Array[2]) < System.Convert.ToInt32(stringversion2Array[2]))
            {
                return (int)CompareFileVersion.Older;
            }
            else if (System.Convert.ToInt32(stringversion1Array[3]) > System.Convert.ToInt32(stringversion2Array[3]))
            {
                return (int)CompareFileVersion.Newer;

            }
            else if (System.Convert.ToInt32(stringversion1Array[3]) < System.Convert.ToInt32(stringversion2Array[3]))
            {
                return (int)CompareFileVersion.Older;
            }
            return (int)CompareFileVersion.Equal;
        }

        /// <summary>
        /// Copies the files matching filepattern from source into destination, creating the
        /// destination first. New files are always copied. An existing file is replaced only when
        /// overwrite is set and the target is not read-only, hidden or system. Each failing file is
        /// logged and skipped. With recursive set, subfolders that are not hidden or system are
        /// handled the same way with the same pattern. A missing source folder throws out of
        /// GetFiles to the caller.
        /// </summary>
        private void DirectoryCopy(string source, string destination, string filepattern, bool overwrite, bool verbose, bool recursive)
        {
            textoutputdebug("Copying " + source + "\\" + filepattern);
            textoutputdebug("to " + destination + "\n");

            // Check the destination.
            if (!File.Exists(destination))
            {
                try
                {
                    // CreateDirectory does nothing for a folder that already exists, so running
                    // this step for an existing destination is harmless. It also creates any
                    // missing parent folders.
                    Directory.CreateDirectory(destination);
                }
                catch (Exception exceptionObj)
                {
                    textoutputdebug("DirectoryCopy Error: Could not create " + destination +
                        " - Exception: " + exceptionObj.Message);
                }
            }

            DirectoryInfo di = new DirectoryInfo(source);
            // The pattern uses ordinary file name wildcards, for example "*" for every file, or an
            // exact name for a single file.
            FileInfo[] implementingDllList = di.GetFiles(filepattern);
            foreach (FileInfo fi in implementingDllList)
            {

                try
                {
                    //never copy BackupSettings.dll
                    if (fi.Name != "BackupSettings.dll")
                    {
                        // A file missing from the destination is copied without the attribute
                        // checks below, because no target exists yet.
                        if (!File.Exists(destination + "\\" + fi.Name))
                        {
                            File.Copy(fi.FullName, destination + "\\" + fi.Name, false);
                            if (verbose) textoutputdebug("Copied: " + fi.Name);
                            continue;
                        }
                        else
                        {
                            if (overwrite == false)
                            {
                                if (verbose) textoutputdebug("Exists:" + fi.Name);
                                continue;
                            }
                        }

                        // skip readonly and hidden or system files due to backup issues
                        FileAttributes fa = File.GetAttributes(destination + "\\" + fi.Name);

                        // The attributes checked here are those of the existing target file, not
                        // the source. A read-only target therefore keeps its old contents.
                        if ((fa & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                        {
                            if (verbose) textoutputdebug("ReadOnly: " + fi.Name);
                            continue;
                        }

                        if ((fa & FileAttributes.Hidden) == FileAttributes.Hidden)
                        {
                            if (verbose) textoutputdebug("Hidden: " + fi.Name);
                            continue;
                        }
                        if ((fa & FileAttributes.System) == FileAttributes.System)
                        {
                            if (verbose) textoutputdebug("System: " + fi.Name);
                            continue;
                        }

                        //Now overwrite if above all tests have been passed and overwrite is set
                        File.Copy(fi.FullName, destination + "\\" + fi.Name, true);
                        if (verbose) textoutputdebug("Copied: " + fi.Name);
                    }
                } //try
                catch (Exception exceptionObj)
                {
                    // The error is logged with a "<RED>" prefix, and the loop goes on to the next
                    // file. One bad file does not stop the rest of the copy.
                    textoutputdebug("<RED>DirectoryCopy Error: Could not copy file " + fi.FullName +
                        " to " + destination + "\\" + fi.Name + " - Exception:" + exceptionObj.Message);
                }
            } //for each

            if (recursive)
            {
                // Each subfolder goes to a folder of the same name under destination, so the tree
                // shape is kept. Hidden and system subfolders are skipped along with all their
                // contents.
                DirectoryInfo[] subfolderlist = di.GetDirectories();
                foreach (DirectoryInfo subfolder in subfolderlist)
                {
                    string subdirectoryfullname = subfolder.FullName;
                    FileAttributes subfolderattributes = subfolder.Attributes;

                    if ((subfolderattributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    {
                        continue;
                    }
                    if ((subfolderattributes & FileAttributes.System) == FileAttributes.System)
                    {
                        continue;
                    }

                    // Recursively copy subfolders
                    DirectoryCopy(subdirectoryfullname,
                        destination + "\\" + subfolder.Name, filepattern, overwrite, verbose, recursive);
                }
            }
        }

        /// <summary>
        /// Treats two files as equal when their lengths in bytes match; their contents are never
        /// compared. A missing file or any error returns false, which install reads as "different"
        /// and so makes a backup.
        /// </summary>
        private bool equalfilesize(string newfile, string oldfile)
        {
            try
            {
                if (!File.Exists(newfile) || !File.Exists(oldfile))
                {
                    return false;
                }

                FileInfo file1 = new FileInfo(newfile);
                FileInfo file2 = new FileInfo(oldfile);

                if (file1.Length == file2.Length)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Logs one message in two places. The file Installer.log in the current directory gets a
        /// timestamped line. The list box gets the text split at newlines and wrapped to about 70
        /// characters. File errors are swallowed, so logging never stops the caller.
        /// </summary>
        private void textoutputdebug(string textlines)
        {
            string textout = textlines;

            //debug to file
            try
            {
                // FileMode.Append creates the log file if needed. The relative name means the log
                // follows Environment.CurrentDirectory, which install can change.
                FileStream fs1 = new FileStream("Installer.log", FileMode.Append);
                // "hh" is the 12-hour clock with no AM/PM marker, so morning and afternoon times
                // look the same. ASCII encoding turns any non-ASCII character into '?'.
                textout = DateTime.Now.ToString("hh:mm:ss.ffff") + ": " + textout;
                byte[] textbytes = Encoding.ASCII.GetBytes(textout);
                fs1.Write(textbytes, 0, textbytes.Length);
                // Each call ends with CR LF, so a message already ending in "\n" leaves an extra
                // line break in the file.
                fs1.WriteByte(13);
                fs1.WriteByte(10);
                fs1.Close();
            }
            catch { }

            //debug to UI
            if (listBox1 != null)
            {
                char[] splitter = { '\n' };
                // A trailing "\n" produces an empty last element. That element adds a blank item,
                // which is how the log calls put space between groups.
                string[] alllines = textlines.Split(splitter);

                foreach (string textline in alllines)
                {
                    textout = textline;
                    // Wraps long lines. It searches backwards from index 69 down to index 4 for a
                    // space and cuts there; if none is found, it cuts at 69. For example, in a
                    // 100-character line whose last space before 70 is at index 60, characters 0
                    // to 59 become one item and the rest continues as "+  " plus the remaining 40
                    // characters.
                    while (textout.Length > 70)
                    {
                        int cutoffpos = 69;   //cut textout down to size at closest space
                        for (int cp = 69; cp >= 4; cp--)
                        {
                            if (textout[cp] == ' ')
                            {
                                cutoffpos = cp;
                                break;
                            }
                        } //for
                        //textout.cutoffpos is the break
                        listBox1.Items.Add(textout.Substring(0, cutoffpos));
                        // The continuation keeps the space it was cut at, after the "+  " marker.
                        // If the remainder is still longer than 70 characters, it is wrapped
                        // again.
                        textout = "+  " + textout.Substring(cutoffpos, textout.Length - cutoffpos);
                    }

                    listBox1.Items.Add(textout);

                    // Once there are more than 10 items, the list scrolls so that the last nine
                    // stay visible.
                    if (listBox1.Items.Count > 10)
                    {
                        listBox1.TopIndex = listBox1.Items.Count - 9;
                    }

                    // Repaints at once, so messages appear during long work on the UI thread even
                    // though the message loop is not running.
                    listBox1.Update();
                }
            }
        } //function textoutput
        
        /// <summary>
        /// Opens the ReadMe document through the shell's program for that file type. It looks first
        /// in the current directory, then at a fixed path under the MediaPortal user folder.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            System.Diagnostics.ProcessStartInfo pi = new System.Diagnostics.ProcessStartInfo();

            if (File.Exists("IpimpProfiler.pdf"))
            {
                pi.FileName = "IpimpProfiler.pdf";
            }
            else
            {
                // MP_USER_FOLDER is set only when the constructor took the fallback path.
                // Otherwise this path starts with "NOT_DEFINED", the start fails, and the error
                // box is shown.
                pi.FileName = MP_USER_FOLDER + "\\Installer\\BackupSettings\\BackupSettings.pdf";
            }
            p.StartInfo = pi;
            try
            {
                p.Start();
            }
            catch
            {
                MessageBox.Show("Could not open " + pi.WorkingDirectory + "\\" + pi.FileName, "Error");
            }
        }

        private void buttonuninstall_Click(object sender, EventArgs e)
        {
            uninstall();
        }

        /// <summary>
        /// Undoes install. Each backup that exists is copied back, config.xml is restored, the
        /// profiler data is saved and deleted, the added files and folders are removed, and the
        /// startup shortcut is deleted. Any exception stops the remaining steps; completed ones
        /// stay done.
        /// </summary>
        private void uninstall()
        {


            //warn user only if no autoinstall
            //check target folder exists
            TV_PROGRAM_FOLDER = textBoxTVP.Text;
            // Both fields take the text box value. Each restore below first checks that its source
            // or target exists, so a "NOT_DEFINED" path only makes those steps do nothing.
            IPIMP_FOLDER = textBoxTVP.Text;

            // The prompt is skipped only for a command-line uninstall, so that the automatic run
            // does not wait for the user.
            if (UNINSTALL == false)
            {
                DialogResult installTvWishList = MessageBox.Show(
                    "Do you want to uninstall the TvWishList plugin? "
                    , "TvWishList Plugin Deinstallation"
                    , MessageBoxButtons.YesNo
                    , MessageBoxIcon.Question
                    , MessageBoxDefaultButton.Button1);

                switch (installTvWishList)
                {
                    case DialogResult.Yes:

                        break;

                    case DialogResult.No:
                        textoutputdebug("Uninstall aborted by user\n");
                        return;
                }
            }

            try
            {
                //stop Profiler in case it is running
                stopIpimpprofiler();

                // Restore DLLs from Backup Folder if exist
                if (File.Exists(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin\\uWiMPMPWebServices.dll"))
                {
                    // The restore copies overwrite the installed files. As in install, a
                    // read-only, hidden or system target is left unchanged.
                    DirectoryCopy(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin",
                    IPIMP_FOLDER + "\\Aspx\\bin", "uWiMPMPWebServices.dll", true, false, false);
                }


                if (File.Exists(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin\\uWiMPweb.dll"))
                {
                    DirectoryCopy(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\bin",
                    IPIMP_FOLDER + "\\Aspx\\bin", "uWiMPweb.dll", true, false, false);
                }

                if (File.Exists(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone\\Default.aspx"))
                {
                    DirectoryCopy(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone",
                    IPIMP_FOLDER + "\\Aspx\\iPhone", "Default.aspx", true, false, false);
                }

                if (File.Exists(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone\\Scripts\\functions.js"))
                {
                    DirectoryCopy(IPIMPPROFILER_BACKUP_FOLDER + "\\Aspx\\iPhone\\Scripts",
                    IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts", "functions.js", true, false, false);
                }


                //restore config.xml if backup exists
                if (File.Exists(IPIMP_FOLDER + "\\Aspx\\config.xml.org"))
                {
                    // config.xml is deleted first because File.Move fails when the target exists.
                    // Moving the ".org" file away means the next install saves a fresh copy.
                    if (File.Exists(IPIMP_FOLDER + "\\Aspx\\config.xml"))
                    {
                        File.Delete(IPIMP_FOLDER + "\\Aspx\\config.xml");
                    }
                    File.Move(IPIMP_FOLDER + "\\Aspx\\config.xml.org",
                        IPIMP_FOLDER + "\\Aspx\\config.xml");
                }

                //backup folder if exists
                if (Directory.Exists(IPIMPPROFILER_FOLDER))
                {
                    // Saves the data under Utilities\IpimpProfiler in the backup folder before the
                    // data folder is deleted recursively.
                    DirectoryCopy(IPIMPPROFILER_FOLDER,
                                    IPIMPPROFILER_BACKUP_FOLDER + "\\Utilities\\IpimpProfiler",
                                    "*", true, false, true);

                    Directory.Delete(IPIMPPROFILER_FOLDER, true);
                }

                //Delete Utilities Folder
                
                if (Directory.Exists(IPIMP_FOLDER + "\\Utilities\\IpimpProfiler"))
                {
                    // Removes the installed executables. stopIpimpprofiler was called above so
                    // that a running profiler does not hold them.
                    Directory.Delete(IPIMP_FOLDER + "\\Utilities\\IpimpProfiler", true);
                }  
            

                // Delete Profiler folder under html
                if (Directory.Exists(IPIMP_FOLDER + "\\Aspx\\iPhone\\Profiler"))
                {
                    Directory.Delete(IPIMP_FOLDER + "\\Aspx\\iPhone\\Profiler", true);
                }

                // Delete File
                if (File.Exists(IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts\\ProfilerClient.js"))
                {
                    File.Delete(IPIMP_FOLDER + "\\Aspx\\iPhone\\Scripts\\ProfilerClient.js");
                }

                // Remove Startup shortcut if exists
                string startupfolder;
                startupfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);

                // Removes the auto-start link as part of uninstalling.
                if (File.Exists(startupfolder + @"\IpimpProfiler.lnk"))
                {
                    try
                    {
                        textoutputdebug("Deleting shortcut at "+ startupfolder + @"\IpimpProfiler.lnk" + "\n");
                        File.Delete(startupfolder + @"\IpimpProfiler.lnk");
                        // Unchecking raises CheckedChanged. The link is already gone by then, so
                        // the handler finds nothing to delete.
                        checkBoxautostartsingleuser.Checked = false;

                    }
                    catch (Exception exception)
                    {
                        textoutputdebug("Could not delete Autostart link in " +
                            startupfolder + @"\IpimpProfiler.lnk");
                        textoutputdebug("You need to delete it manually");
                        textoutputdebug("Exception message was:\n" + exception.Message + "\n");

                    }
                }
               
                textoutputdebug("IpimpProfiler deinstallation succeeded\n");
            }
            catch (Exception exception)
            {
                textoutputdebug("Uninstall Error: ");
                textoutputdebug("Exception message was:\n" + exception.Message + "\n");
            }   // end Catch
        }

        /// <summary>
        /// Keeps the Startup folder shortcut in line with the check box. It creates the link when
        /// the box is checked and no link exists, and deletes it when the box is unchecked and a
        /// link exists. In every other case it does nothing, which makes setting Checked from code
        /// harmless.
        /// </summary>
        private void checkBoxautostartsingleuser_CheckedChanged(object sender, EventArgs e)
        {

            string startupfolder;
            startupfolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);

            if (checkBoxautostartsingleuser.Checked && !File.Exists(startupfolder + @"\IpimpProfiler.lnk"))
            {
                try
                {
                    textoutputdebug("Creating shortcut at " + startupfolder + @"\IpimpProfiler.lnk" + "\n");
                    // Creates the shortcut through the Windows Script Host COM object. Save()
                    // writes the .lnk file, and a failure is logged without changing the check
                    // box.
                    IWshRuntimeLibrary.WshShell wsh = new IWshRuntimeLibrary.WshShell();
                    
                    IWshRuntimeLibrary.IWshShortcut shortcut = (IWshRuntimeLibrary.IWshShortcut)wsh.CreateShortcut(startupfolder + @"\IpimpProfiler.lnk");
                    // The target uses the IPIMP_FOLDER field as last set by the constructor,
                    // install or uninstall, not the current text box value.
                    shortcut.TargetPath = IPIMP_FOLDER + "\\Utilities\\IpimpProfiler\\IpimpProfiler.exe";
                    shortcut.Description = "IpimpProfiler";
                    shortcut.WorkingDirectory = IPIMP_FOLDER + "\\Utilities\\IpimpProfiler";
                    shortcut.Save();
                }
                catch (Exception exception)
                {
                    textoutputdebug("Could not create Autostart link in " +
                        startupfolder + @"\IpimpProfiler.lnk");
                    textoutputdebug("You need to create it manually");
                    textoutputdebug("Exception message was:\n" + exception.Message + "\n");
                }           
            }
            else if (!checkBoxautostartsingleuser.Checked && File.Exists(startupfolder + @"\IpimpProfiler.lnk"))
            {
                try
                {
                    textoutputdebug("Deleting shortcut at " + startupfolder + @"\IpimpProfiler.lnk" + "\n");
                    // Deleting the link is the only change made here; the installed files stay
                    // where they are.
                    File.Delete(startupfolder + @"\IpimpProfiler.lnk");

                }
                catch (Exception exception)
                {
                    textoutputdebug("Could not delete Autostart link in " +
                        startupfolder + @"\IpimpProfiler.lnk");
                    textoutputdebug("You need to delete it manually");
                    textoutputdebug("Exception message was:\n" + exception.Message + "\n");

                }
            }
        }
    }   // end class InstallSetup
}       // end namespace
