/*
 * Runs a Windows Forms dialog that locates the iPiMP install folder, creates a default settings
 * XML under the all-users profile if none exists, and lets the user view and edit the file's
 * GLOBAL_VARIABLES entries in a two-column grid. The constructor resolves the folders, builds the
 * default file on first run (reading netstat output to pick an address and port numbers), then
 * fills the grid. Save writes the grid back into the existing file and leaves its LOCATIONS
 * section as it was. Exit saves, kills running IpimpProfiler processes and starts
 * IpimpProfiler.exe again; Cancel starts it without saving. Steps are logged through textlog into
 * a file in the profile folder.
 */
using System;
using System.IO;
using System.Collections.Generic;
using MediaPortal.Plugins;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace IpimpProfilerSetup
{
    public class Setup : Form
    {
        /// <summary>
        /// Designer-managed controls; InitializeComponent creates them, and Column1/Column2 hold
        /// the variable name and its value.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.Button buttonReload;

        /// <summary>
        /// These paths are filled in by the constructor, so until it has run, textlog has no log
        /// file path.
        /// </summary>
        string IPIMP_PROFILER_DIR = "";
        string IPIMPPROFILER_LOG_FILE = "";
        string IPIMPPROFILER_SETTINGS_FILE = "IpimpProfilerSettings.xml";
        /// <summary>
        /// Base folder of the iPiMP install; startIpimpprofiler builds the profiler executable's
        /// path from it.
        /// </summary>
        string IPIMP_FOLDER = "NOT_DEFINED";

        /// <summary>
        /// When false, textlog returns at once and nothing is written to the log file.
        /// </summary>
        bool DEBUG = true;
        private InstallPaths instpaths = new InstallPaths();

        /// <summary>
        /// Order matters: the current directory is switched to the profile folder before
        /// createsettingfile runs, because the netstat command writes and reads netstat.txt
        /// relative to it.
        /// </summary>
        public Setup()
        {
            InitializeComponent();
            string foldername = System.Environment.CurrentDirectory;
            // When run from inside the install tree, the install folder is two levels above the
            // current directory; otherwise it is derived from the TV program folder reported by
            // InstallPaths.
            if (!foldername.EndsWith("iPiMP\\Utilities\\IpimpProfiler"))
            {
                instpaths.GetInstallPaths();
                string mproot = instpaths.TV_PROGRAM_FOLDER;
                IPIMP_FOLDER = mproot + "\\..\\..\\iPiMP";
            }
            else
            {
                IPIMP_FOLDER = foldername + "\\..\\..";
            }
            if (!Directory.Exists(IPIMP_FOLDER))
            {
                textlog("Ipimp Installation Folder has not been found \nFolder was expected at \n" + IPIMP_FOLDER + "\nAborting setup");
                MessageBox.Show("Ipimp Installation Folder has not been found \nFolder was expected at \n" + IPIMP_FOLDER + "\nAborting setup", "Error");
                // Application.Exit does not stop this constructor, so it returns here and the setup
                // steps below do not run.
                System.Windows.Forms.Application.Exit();
                return;
            }

            // All settings and logs live in an IpimpProfiler folder under the all-users profile,
            // independent of where the setup was started.
            IPIMP_PROFILER_DIR = System.Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + "\\IpimpProfiler";
            System.IO.Directory.SetCurrentDirectory(IPIMP_PROFILER_DIR);
            IPIMPPROFILER_LOG_FILE = IPIMP_PROFILER_DIR + "\\IpimpProfiler.log";
            textlog("IPIMP_PROFILER_DIR=" + IPIMP_PROFILER_DIR);
            IPIMPPROFILER_SETTINGS_FILE = IPIMP_PROFILER_DIR + "\\IpimpProfilerSettings.xml";
            // The default file is only built when no settings file exists yet, so user edits
            // survive later runs.
            if (!System.IO.File.Exists(IPIMPPROFILER_SETTINGS_FILE))
            {
                createsettingfile(IPIMPPROFILER_SETTINGS_FILE);
            }
            // Waits one second between creating the file and loading it into the grid.
            Thread.Sleep(1000);
            LoadXmlSettingFile(IPIMPPROFILER_SETTINGS_FILE);
        }
        // Create the default settings Make them visible Save changes only at the very end
        private bool createsettingfile(string LONGNAME_SETTINGS_FILE)
        {
            // Builds a ROOT element with a LOCATIONS section of paths under the profile folder and
            // a GLOBAL_VARIABLES section, then saves it to the given path. Returns false if the
            // netstat command cannot start or anything throws, and in both cases no file is
            // written; the constructor then loads regardless and only logs that the file is
            // missing.
            try
            {
                XmlDocument doc = new XmlDocument();
                // XML Declaration section  
                XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
                doc.AppendChild(declaration);
                // Comment section  
                XmlComment comment = doc.CreateComment("IpimpProfiler Settings");
                doc.AppendChild(comment);
                // Create Info section, create nested nodes, assign values to the      nodes and append the nodes to the document.  
                XmlElement xmlroot = doc.CreateElement("ROOT");
                // Create locations nodes
                XmlElement xmllocs = doc.CreateElement("LOCATIONS");
                XmlElement xmlnode = doc.CreateElement("IPIMPPROFILER_DIR");
                xmlnode.InnerText = IPIMP_PROFILER_DIR;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("CLIENTFILES_DIR");
                string name = IPIMP_PROFILER_DIR + "\\Clientfiles";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("COMMANDFILES_DIR");
                name = IPIMP_PROFILER_DIR + "\\Commandfiles";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("PROFILES_DIR");
                name = IPIMP_PROFILER_DIR + "\\Profiles";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("ACTIVE_PROFILE");
                name = IPIMP_PROFILER_DIR + "\\active_profile.ipimp";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("ACTIVE_JAVA");
                name = IPIMP_PROFILER_DIR + "\\ProfilerClient.js";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("ACTIVE_COMMAND");
                name = IPIMP_PROFILER_DIR + "\\active_command.ipimp";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("IPIMP_ACTION_FILE");
                name = IPIMP_PROFILER_DIR + "\\IpimpProfilerStartAction.xml";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("USE_IPIMP_PROFILER_FILE");
                name = IPIMP_PROFILER_DIR + "\\UseIpimpProfiler.txt";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("IPIMP_ENCODING_FILE");
                name = IPIMP_PROFILER_DIR + "\\IpimpProfilerEncoding.txt";
                xmlnode.InnerText = name;
                xmllocs.AppendChild(xmlnode);
                xmlroot.AppendChild(xmllocs);

                // Create global variables node
                XmlElement xmlglobalvariables = doc.CreateElement("GLOBAL_VARIABLES");
                xmlnode = doc.CreateElement("PROGRAMFILES");
                string pf = string.Empty;
                // If PROGRAMFILES(X86) is unset, GetEnvironmentVariable returns null, pf.Length
                // throws, and the second catch falls back to PROGRAMFILES; an empty value takes
                // the same fallback through the length check.
                try
                {
                    pf = System.Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");
                }
                catch
                {
                    pf  = System.Environment.GetEnvironmentVariable("PROGRAMFILES");
                }
                try
                {
                    if (pf.Length == 0)
                    {
                        pf = System.Environment.GetEnvironmentVariable("PROGRAMFILES");
                    }
                }
                catch
                {
                    pf = System.Environment.GetEnvironmentVariable("PROGRAMFILES");
                }
                xmlnode.InnerText = pf ;
                xmlglobalvariables.AppendChild(  xmlnode);

                xmlnode = doc.CreateElement("WINDIR");
                xmlnode.InnerText = System.Environment.GetEnvironmentVariable("WinDir");
                xmlglobalvariables.AppendChild(xmlnode);

                xmlnode = doc.CreateElement("COMPUTERNAME");
                xmlnode.InnerText = System.Environment.GetEnvironmentVariable("COMPUTERNAME");
                xmlglobalvariables.AppendChild(xmlnode);

                xmlnode = doc.CreateElement("USERNAME");
                xmlnode.InnerText = System.Environment.GetEnvironmentVariable("USERNAME");
                xmlglobalvariables.AppendChild(xmlnode);

                // cmd.exe redirects netstat output into netstat.txt in the inherited current
                // directory (the profile folder), and the code below parses that file.
                Process p = new Process();
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = "cmd.exe";
                psi.WorkingDirectory = "";
                psi.Arguments = "/c netstat > netstat.txt";
                psi.UseShellExecute = false;
                psi.CreateNoWindow = true;
                psi.RedirectStandardError = true;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardOutput = true;
                p.StartInfo = psi;
                p.EnableRaisingEvents = false;
                try
                {
                    p.Start();
                }
                catch (Exception exp)
                {
                    textlog("Could not execute command " + "\n" + psi.FileName + " " + psi.Arguments);
                    textlog("Exception message was:" + "\n" + exp.Message + "\n");
                    return false;
                }
                // Waits at most 60 seconds; if netstat is still running it is killed, and whatever
                // it wrote so far is still parsed.
                p.WaitForExit(60000);
                if (p.HasExited)
                {
                    if (p.ExitCode != 0)
                    {
                        textlog("Netstat error: Running netstat caused an error code " + p.ExitCode);
                    }
                }
                else
                {
                    textlog("<RED>Tv Service timeout error: Could not stop Tv service within time limit"  );
                    try
                    {
                        p.Kill();
                    }
                    catch { }
                }
                p.Dispose();
                // Defaults kept when netstat.txt is missing, has no matching text, or parsing
                // throws.
                string ipaddress = "192.168.1.2";
                Int16 port = 5554;
                Int16 audioport = 1234;
                Int16 videoport = 1235;
                Int16 httpport = 8080;
                if (System.IO.File.Exists("netstat.txt"))
                {
                    try
                    {
                        string netstat = System.IO.File.ReadAllText("netstat.txt");
                        if (netstat.Contains("192."))
                        {
                            int pos = netstat.IndexOf("192.") ;
                            textlog("pos=" + pos);
                            string reststring = netstat.Substring(pos, netstat.Length - pos);
                            textlog("reststring=" + reststring);
                            pos = reststring.IndexOf(":");
                            textlog("pos=" + pos);
                            ipaddress = reststring.Substring(0, pos);
                        }
                        // Each port is raised by one until its decimal string no longer appears
                        // anywhere in the netstat text, for at most 999 steps; e.g. if "5554" and
                        // "5555" occur, PORT becomes 5556. A match inside a longer number such as
                        // 15554 also counts as present.
                        for (int i=1; i<1000; i++ )
                        {
                            if (!netstat.Contains(port.ToString()))
                            {
                                break;
                            }
                            port++;
                        }
                        for (int i = 1; i < 1000; i++)
                        {
                            if (!netstat.Contains(videoport.ToString()))
                            {
                                break;
                            }
                            videoport++;
                        }
                        for (int i = 1; i < 1000; i++)
                        {
                            if (!netstat.Contains(audioport.ToString()))
                            {
                                break;
                            }
                            audioport++;
                        }
                        for (int i = 1; i < 1000; i++)
                        {
                            if (!netstat.Contains(httpport.ToString()))
                            {
                                break;
                            }
                            httpport++;
                        }
                    }
                    catch(Exception e)
                    {
                        textlog("Error in reading input file netstat.txt \nException message is \n" + e.Message);
                    }
                }
                // Create variable nodes  
                xmlnode = doc.CreateElement("IP");
                xmlnode.InnerText = ipaddress ;
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("PORT");
                xmlnode.InnerText = port.ToString() ;
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("AUDIOPORT");
                xmlnode.InnerText = audioport.ToString();
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("VIDEOPORT");
                xmlnode.InnerText = videoport.ToString();
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("HTTPPORT");
                xmlnode.InnerText = httpport.ToString() ;
                xmlglobalvariables.AppendChild(xmlnode);

                // These entries start as the literal "None" and are meant to be edited in the
                // grid.
                xmlnode = doc.CreateElement("WANIP");
                xmlnode.InnerText = "None";
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("WEBCAM");
                xmlnode.InnerText = "None";
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("PLAYLIST");
                xmlnode.InnerText = "None";
                xmlglobalvariables.AppendChild(xmlnode);
                xmlnode = doc.CreateElement("DVD");
                xmlnode.InnerText = "None";
                xmlglobalvariables.AppendChild(xmlnode);


                xmlroot.AppendChild(xmlglobalvariables);
                doc.AppendChild(xmlroot);
                // Saving overwrites any file at this path; the parent folder must already exist.
                doc.Save(LONGNAME_SETTINGS_FILE);

            }
            catch  (Exception exp)
            {
                textlog("Error in creating setting file - aborting \nException message is \n" + exp.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// One name/value pair per child element of GLOBAL_VARIABLES, taken from the element name
        /// and its inner text.
        /// </summary>
        public struct GlobalVariables
        {
            public string Variable;
            public string Value;
        }
        List<GlobalVariables> GlobalVariableList = new List<GlobalVariables>();
        /// <summary>
        /// Clears the grid and refills it from the GLOBAL_VARIABLES section only, in file order; a
        /// missing file is logged and leaves the grid empty, and a parse error shows a message box.
        /// </summary>
        private void LoadXmlSettingFile(string LONGNAME_SETTINGS_FILE)
        {
            textlog("Reading setting file: " + LONGNAME_SETTINGS_FILE);
            try
            {
                if (System.IO.File.Exists(LONGNAME_SETTINGS_FILE))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(LONGNAME_SETTINGS_FILE);
                    // Removes every row except the last one, which is the grid's blank new-row
                    // line and cannot be removed.
                    int ni = dataGridView1.Rows.Count;
                    for (int n = 0; n < ni-1; n++)
                    {
                        dataGridView1.Rows.Remove(dataGridView1.Rows[0]);
                    }
                    System.Xml.XmlElement root = doc.DocumentElement;
                    foreach (XmlNode nod in root.ChildNodes)
                    {
                        textlog("topnode=" + nod.Name);
                        if (nod.Name == "GLOBAL_VARIABLES")
                        {
                            foreach (XmlNode nod2 in nod.ChildNodes)
                            {
                                GlobalVariables gv = new GlobalVariables();
                                gv.Variable = nod2.Name;
                                gv.Value = nod2.InnerText;
                                GlobalVariableList.Add(gv);
                                // Inserting at Count-1 places each row just above the blank
                                // new-row line, so rows keep the order of the XML elements.
                                int row = dataGridView1.Rows.Count - 1;
                                try
                                {
                                    textlog("Adding row=" + row.ToString());
                                    dataGridView1.Rows.Insert(row, gv.Variable, gv.Value);
                                }
                                catch (Exception exp)
                                {
                                    textlog("Adding row failed with message \n" + exp.Message);
                                }
                            }
                        }
                    }
                }
                else
                {
                    textlog("Setting file " + LONGNAME_SETTINGS_FILE + " does not exist - using defaults");
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("Error in reading setting xml file \nException message is \n" + exp.Message, "Error");
            }
        }

        /// <summary>
        /// Loads the existing file, replaces the children of GLOBAL_VARIABLES with the grid rows,
        /// and saves; other sections are kept as loaded. If the file does not exist nothing is
        /// written and no message appears.
        /// </summary>
        private void SaveXmlSettingFile(string LONGNAME_SETTINGS_FILE)
        {
            textlog("Writing setting file: " + LONGNAME_SETTINGS_FILE);
            try
            {
                if (System.IO.File.Exists(LONGNAME_SETTINGS_FILE))
                {
                    System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                    doc.Load(LONGNAME_SETTINGS_FILE);
                    System.Xml.XmlElement root = doc.DocumentElement;
                    foreach (XmlNode nod in root.ChildNodes)
                    {
                        textlog("topnode=" + nod.Name);
                        if (nod.Name == "GLOBAL_VARIABLES")
                        {
                            // RemoveAll drops the old children (and any attributes) so deleted
                            // grid rows vanish from the file and renamed ones are not duplicated.
                            nod.RemoveAll(); // This secures that the list exactly represents the xml file contents
                            // Create variable nodes  
                            for (int n= 0; n< dataGridView1.Rows.Count-1; n++ )
                            {
                            try
                            {
                                // A name that is not a valid XML element name, or an empty cell
                                // whose Value is null, throws here; that row is logged and skipped
                                // while the remaining rows are still written.
                                XmlElement xmlnode = doc.CreateElement(dataGridView1[0, n].Value.ToString());
                                xmlnode.InnerText = dataGridView1[1, n].Value.ToString();
                                nod.AppendChild(xmlnode);
                            }
                            catch (Exception exp)
                            {
                                    textlog("Could not attach node for global variable");
                                    textlog("Exception message was:" + "\n" + exp.Message + "\n");

                                }
                            }
                        }

                    }
                    doc.Save(LONGNAME_SETTINGS_FILE);
                    MessageBox.Show("Data have been saved", "Info");
                }
            }
            catch (Exception exp)
            {
                MessageBox.Show("Error in reading setting xml file \nException message is \n" + exp.Message, "Error");
            }
        }

        /// <summary>
        /// Exceptions are swallowed, so pressing Delete with no current row or on the blank new-row
        /// line does nothing.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            try
            {
                dataGridView1.Rows.Remove(dataGridView1.CurrentRow);
            }
            catch{}
        }


        /// <summary>
        /// Discards unsaved grid edits by reloading from disk.
        /// </summary>
        private void buttonReload_Click(object sender, EventArgs e)
        {
            LoadXmlSettingFile(IPIMPPROFILER_SETTINGS_FILE);
        }
        /// <summary>
        /// Starts IpimpProfiler without saving grid changes, then closes the application.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            startIpimpprofiler();
            System.Windows.Forms.Application.Exit();
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveXmlSettingFile (IPIMPPROFILER_SETTINGS_FILE);
        }

        /// <summary>
        /// Saves first, then stops before starting, so the kill pass cannot hit the freshly started
        /// process.
        /// </summary>
        private void buttonExit_Click(object sender, EventArgs e)
        {
            SaveXmlSettingFile(IPIMPPROFILER_SETTINGS_FILE);
            stopIpimpprofiler();
            startIpimpprofiler();
            System.Windows.Forms.Application.Exit();
        }
        private void startIpimpprofiler()
        {
            textlog("Starting IpimpProfiler"+ "\n");
            Process p = new Process();
            ProcessStartInfo psi = new ProcessStartInfo();
            // The executable and its working directory are both taken from the install folder
            // resolved in the constructor; a start failure is only logged.
            psi.FileName = IPIMP_FOLDER+ "\\Utilities\\IpimpProfiler\\IpimpProfiler.exe";
            psi.WorkingDirectory = IPIMP_FOLDER + "\\Utilities\\IpimpProfiler" ;
            p.StartInfo = psi;
            try
            {
                p.Start();
            }
            catch (Exception e)
            {
                textlog("Error in starting " + psi.FileName + "\nException message is \n" + e.Message + "\n");
            }
        }

        private void stopIpimpprofiler ()
        {
            textlog("Stopping IpimpProfiler" + "\n");
            // Matches processes by name without the .exe extension; an empty list just skips the
            // loop.
            Process[] ProcessList = Process.GetProcessesByName("IpimpProfiler");
            // If there's no such process, that's fine
            foreach (Process p in ProcessList)
            {
                p.Kill ();
            }
        }

        /// <summary>
        /// Appends one line per call, opening and closing the file each time so nothing stays
        /// locked between calls; a write failure is reported by a message box instead of being
        /// thrown.
        /// </summary>
        public void textlog(string text)
        {
            if (!DEBUG)
            {
                return;
            }
            try
            {
                System.IO.FileStream dataFile = new System.IO.FileStream(IPIMPPROFILER_LOG_FILE, System.IO.FileMode.Append);
                // "hh" is a 12-hour clock with no AM/PM marker, so 13:05 is written as 01:05.
                text = System.DateTime.Now.ToString("hh:mm:ss.ffff") + " IpimpProfilerSetup: " + text;
                // ASCII encoding turns any non-ASCII character into '?', and bytes 13 and 10 end
                // the line with CR LF.
                Byte[] b = System.Text.Encoding.ASCII.GetBytes(text);
                dataFile.Write(b, 0, b.Length);
                dataFile.WriteByte(13);
                dataFile.WriteByte(10);
                dataFile.Close();
            }
            catch (Exception exp)
            {
                MessageBox.Show("Could not write log file" + "\nException message is" + "\n" + exp.Message, "Error");
            }
        }


        #region Windows Form Designer generated code


        /// <summary>
        /// Disposes the designer component container when disposing explicitly, then lets the base
        /// form release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer-generated layout: the grid is anchored on all four sides so it resizes with the
        /// form, the buttons are anchored bottom-left, and each button's Click is wired to its
        /// handler here.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.buttonExit = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonReload = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.dataGridView1.Location = new System.Drawing.Point(24, 49);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.Size = new System.Drawing.Size(327, 187);
            this.dataGridView1.TabIndex = 0;
            // 
            // Column1
            // 
            this.Column1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column1.HeaderText = "Variable";
            this.Column1.Name = "Column1";
            this.Column1.Width = 70;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            this.Column2.HeaderText = "Value";
            this.Column2.Name = "Column2";
            this.Column2.Width = 59;
            // 
            // buttonExit
            // 
            this.buttonExit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonExit.Location = new System.Drawing.Point(286, 266);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(59, 28);
            this.buttonExit.TabIndex = 1;
            this.buttonExit.Text = "Exit";
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonSave.Location = new System.Drawing.Point(91, 266);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(59, 28);
            this.buttonSave.TabIndex = 2;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonCancel.Location = new System.Drawing.Point(221, 266);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(59, 28);
            this.buttonCancel.TabIndex = 3;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonDelete.Location = new System.Drawing.Point(24, 266);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(59, 28);
            this.buttonDelete.TabIndex = 4;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(21, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(205, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Check The Values Of All Global Variables:";
            // 
            // buttonReload
            // 
            this.buttonReload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonReload.Location = new System.Drawing.Point(156, 266);
            this.buttonReload.Name = "buttonReload";
            this.buttonReload.Size = new System.Drawing.Size(59, 28);
            this.buttonReload.TabIndex = 6;
            this.buttonReload.Text = "Reload";
            this.buttonReload.UseVisualStyleBackColor = true;
            this.buttonReload.Click += new System.EventHandler(this.buttonReload_Click);
            // 
            // Setup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(371, 310);
            this.Controls.Add(this.buttonReload);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.dataGridView1);
            this.Name = "Setup";
            this.Text = "IpimpProfilerSetup";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        
        #endregion


    }

}
