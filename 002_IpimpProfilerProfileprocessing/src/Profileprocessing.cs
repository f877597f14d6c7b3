/*
 * Watches a few files named in a settings XML and reacts when they appear, change or vanish: it
 * reads XML profiles, substitutes %NAME% global variables into temporary copies, and launches the
 * external program that the matching profile section describes. The constructor loads the
 * settings, fills GlobalVariableList, starts four FileSystemWatchers and then polls every 15
 * seconds for the action file. Each handler turns all watchers off while it works and back on
 * before it returns, so the handler's own file writes and deletes are not handled again. Stream
 * start, command and profile-change handling all go through variable_replacement and
 * profile_process, which share the profile fields and the app process. StreamStopAction and
 * processexit end a stream and clear BUSY.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Threading;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Diagnostics;

namespace IpimpProfiler.Profileprocessing
{
	public partial class Profileprocessing : Form
	{
		#region "Connect ipimp to stream, Command stream, switch profile"
		/// <summary>
		/// Base folder under ALLUSERSPROFILE; the constructor also makes it the current directory.
		/// </summary>
		private string IPIMP_PROFILER_DIR = "";
		private string IPIMP_PROFILES_DIR = "";
		private string IPIMP_COMMANDS_DIR = "";
		private string IPIMP_CLIENTS_DIR = "";
		/// <summary>
		/// Starts as a bare file name and is replaced with the full path before the first textlog
		/// call.
		/// </summary>
		private string IPIMPPROFILER_LOG_FILE = "IpimpProfiler.log";
		private string IPIMPPROFILER_SETTINGS_FILE = "IpimpProfilerSettings.xml";
		/// <summary>
		/// The creation of this file starts a stream and its deletion stops one; the polling loop
		/// also starts a stream whenever the file exists and BUSY is false.
		/// </summary>
		private string IPIMP_ACTION_FILE = "";
		/// <summary>
		/// A change to this file is handled by ProFileChanged; it is also the template for the
		/// ".tmp" copy built at stream start.
		/// </summary>
		private string IPIMP_ACTIVE_PROFILE = "";
		/// <summary>
		/// Target that variable_replacement writes from a profile's CLIENT_JAVA_FILE.
		/// </summary>
		private string IPIMP_ACTIVE_JAVA_FILE = "";
		/// <summary>
		/// The creation of this file runs the COMMAND profile section; the file is then deleted on
		/// success or renamed with ".error" on failure.
		/// </summary>
		private string IPIMP_ACTIVE_COMMAND_FILE = "";
		/// <summary>
		/// Holds COUNTDOWN while the active profile has USEPROFILER on, and is deleted when it is
		/// off.
		/// </summary>
		private string USE_IPIMP_PROFILER_FILE = "";
		/// <summary>
		/// Deleted by processexit when the tracked stream process ends.
		/// </summary>
		private string IPIMP_ENCODING_FILE = "";
		/// <summary>
		/// Each watcher's Path is a file's folder and its Filter is the file's name; StreamStart
		/// and StreamStop both watch the action file, one for Created and one for Deleted.
		/// </summary>
		private FileSystemWatcher CommandCreated = new FileSystemWatcher();
		private FileSystemWatcher ActiveProfile = new FileSystemWatcher();
		private FileSystemWatcher StreamStart = new FileSystemWatcher();
		private FileSystemWatcher StreamStop = new FileSystemWatcher();
		/// <summary>
		/// The running stream's process: StreamStopAction kills it, and processexit acts only on
		/// Exited events raised by this instance.
		/// </summary>
		private Process app = new Process();
		/// <summary>
		/// Name/value pair for %Variable% substitution; because it is a struct, list entries are
		/// replaced whole and never edited in place.
		/// </summary>
		public struct GlobalVariables {
			public string Variable;
			public string Value;
		};
		
		/// <summary>
		/// Index 0 is always INPUTFILE and index 1 OUTPUTFILE, because StreamStartActionProcessing
		/// overwrites those slots by position. The list is filled only when the settings contain
		/// GLOBAL_VARIABLES.
		/// </summary>
		private IList<GlobalVariables> GlobalVariableList = new List<GlobalVariables>();
		
		/// <summary>
		/// Reset by profile_process before each profile is parsed, then filled from GENERAL and the
		/// matching PROFILES section; ProFileChanged reads USEPROFILER, COUNTDOWN and MP4
		/// afterwards.
		/// </summary>
		private bool USEPROFILER = false;
		private string COUNTDOWN = "";
		private string EXEC = "";
		private string ARGS = "";
		private string WORKDIR = "";
		private string CLIENT_JAVA_FILE = "";
		private string MINEXECVERSION = "";
		private string MP4 = "mp4";
		private bool WAITFOREXIT = false;
		private bool SILENT = false;
		/// <summary>
		/// Logging is on unless "debug=false" is passed.
		/// </summary>
		private bool DEBUG = true;
		/// <summary>
		/// True from stream start until a stop or the process exit; BUSYLOCK guards only the
		/// test-and-set in StreamStartActionProcessing.
		/// </summary>
		private bool BUSY = false;
		private object BUSYLOCK = new object();

		/// <summary>
		/// Newer, Older and Equal give the sign of the first version relative to the second; the
		/// other values are separate codes for parse or exception failures, so a caller that tests
		/// only for Older treats them as not older.
		/// </summary>
		private enum CompareFileVersion {
			Newer = 1,
			Older = -1,
			Equal = 0,
			Error = 89,
			Version1Error = 90,
			Version1String = 91,
			Version2Error = 92,
			Version2String = 93
		}

		public Profileprocessing(string[] arguments)
		{
			// Arguments are matched case-insensitively and exactly, for example "Debug=FALSE";
			// anything else is ignored, and a later argument overrides an earlier one.
			for (int arg = 0; arg < arguments.Length; arg ++) {
				if (arguments[arg].ToLower() == "debug=true") {
					DEBUG = true;
				}
				else if (arguments[arg].ToLower() == "debug=false") {
					DEBUG = false;
				}
				else if (arguments[arg].ToLower() == "silent=false") {
					SILENT = false;
				}
				else if (arguments[arg].ToLower() == "silent=true") {
					SILENT = true;
				}
			}
			
			//Set Directory Ipimp Profiler
			IPIMP_PROFILER_DIR = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\IpimpProfiler";

			//change current directory
			Directory.SetCurrentDirectory(IPIMP_PROFILER_DIR);
			
			//check to see if IpimpProfiler directory is writable for current user
			//if not then try to grant permissions - admin privileges needed
			try {
				File.WriteAllText(IPIMP_PROFILER_DIR + @"\testen.txt", "test");
				File.Delete(IPIMP_PROFILER_DIR + @"\testen.txt");
			}
			catch {
				DirectoryInfo dInfo = new DirectoryInfo(IPIMP_PROFILER_DIR);
				DirectorySecurity dSecurity = dInfo.GetAccessControl();
				string USERDOMAIN = Environment.GetEnvironmentVariable("USERDOMAIN");
				string USERNAME = Environment.GetEnvironmentVariable("UserName");
				dSecurity.AddAccessRule(new FileSystemAccessRule(USERDOMAIN + @"\" + USERNAME, FileSystemRights.FullControl, AccessControlType.Allow));
				dInfo.SetAccessControl(dSecurity);
			}

			//set variables
			IPIMPPROFILER_LOG_FILE = IPIMP_PROFILER_DIR + @"\IpimpProfiler.log";
			textlog("IPIMP_PROFILER_DIR=" + IPIMP_PROFILER_DIR);
			
			string LONGNAME_SETTINGS_FILE = IPIMP_PROFILER_DIR + @"\" + IPIMPPROFILER_SETTINGS_FILE;
			textlog("LONGNAME_SETTINGS_FILE="+LONGNAME_SETTINGS_FILE);
			
			// With no settings file the constructor shows the message, calls Application.Exit and
			// returns, so no watcher is started and the polling loop never runs.
			if (! File.Exists(LONGNAME_SETTINGS_FILE)) {
				MyMessageBox("No Setting File defined. You need to run IpimpprofilerSetup.exe first - aborting IpimpProfiler");
				Application.Exit();
				return;
			}

			textlog("Reading setting file: " + LONGNAME_SETTINGS_FILE);
			try {
				if (File.Exists(LONGNAME_SETTINGS_FILE)) {
					XmlDocument xmldoc = new XmlDocument();
					// With a null resolver, external DTDs and entities in the settings are not
					// fetched while loading.
					xmldoc.XmlResolver = null;
					xmldoc.Load(LONGNAME_SETTINGS_FILE);
					XmlElement xmlrootnode = xmldoc.DocumentElement;

					// Only LOCATIONS and GLOBAL_VARIABLES are read, and these element names are
					// matched case-sensitively, unlike profile_process, which upper-cases names.
					foreach (XmlNode node in xmlrootnode.ChildNodes) {
						if (node.Name == "LOCATIONS") {
							foreach (XmlNode childnode in node.ChildNodes) {
								if (childnode.Name == "ACTIVE_PROFILE") {
									IPIMP_ACTIVE_PROFILE = childnode.InnerText;
									textlog("IPIMP_ACTIVE_PROFILE="+IPIMP_ACTIVE_PROFILE);
								}
								else if (childnode.Name == "ACTIVE_JAVA") {
									IPIMP_ACTIVE_JAVA_FILE = childnode.InnerText;
									textlog("IPIMP_ACTIVE_JAVA_FILE="+IPIMP_ACTIVE_JAVA_FILE);
								}
								else if (childnode.Name == "ACTIVE_COMMAND") {
									IPIMP_ACTIVE_COMMAND_FILE = childnode.InnerText;
									textlog("IPIMP_ACTIVE_COMMAND_FILE="+IPIMP_ACTIVE_COMMAND_FILE);
								}
								else if (childnode.Name == "IPIMP_ACTION_FILE") {
									IPIMP_ACTION_FILE = childnode.InnerText;
									textlog("IPIMP_ACTION_FILE="+IPIMP_ACTION_FILE);
								}
								else if (childnode.Name == "USE_IPIMP_PROFILER_FILE") {
									USE_IPIMP_PROFILER_FILE = childnode.InnerText;
									textlog("USE_IPIMP_PROFILER_FILE="+USE_IPIMP_PROFILER_FILE);
								}
								else if (childnode.Name == "IPIMP_ENCODING_FILE") {
									IPIMP_ENCODING_FILE = childnode.InnerText;
									textlog("IPIMP_ENCODING_FILE="+IPIMP_ENCODING_FILE);
								}
								else if (childnode.Name == "COMMANDFILES_DIR") {
									IPIMP_COMMANDS_DIR = childnode.InnerText;
									textlog("IPIMP_COMMANDS_DIR=" + IPIMP_COMMANDS_DIR);
								}
								else if (childnode.Name == "PROFILES_DIR") {
									IPIMP_PROFILES_DIR = childnode.InnerText;
									textlog("IPIMP_PROFILES_DIR=" + IPIMP_PROFILES_DIR);
								}
								else if (childnode.Name == "CLIENTFILES_DIR") {
									IPIMP_CLIENTS_DIR = childnode.InnerText;
									textlog("IPIMP_CLIENTS_DIR=" + IPIMP_CLIENTS_DIR);
								}
							}
						}
						// The list is built in a fixed order: INPUTFILE, OUTPUTFILE, then each
						// child in document order, then ALLUSERSPROFILE. For example,
						// <GLOBAL_VARIABLES><HOST>x</HOST></GLOBAL_VARIABLES> gives [INPUTFILE,
						// OUTPUTFILE, HOST, ALLUSERSPROFILE]. If a child is named INPUTFILE, the
						// first entry wins, because once it is replaced the pattern is gone.
						if (node.Name == "GLOBAL_VARIABLES") {
							GlobalVariables globalvariables = new GlobalVariables();
							globalvariables.Variable = "INPUTFILE";
							globalvariables.Value = "";
							GlobalVariableList.Add(globalvariables);

							globalvariables = new GlobalVariables();
							globalvariables.Variable = "OUTPUTFILE";
							globalvariables.Value = "";
							GlobalVariableList.Add(globalvariables);
							
							foreach (XmlNode childnode in node.ChildNodes) {
								globalvariables = new GlobalVariables();
								globalvariables.Variable = childnode.Name;
								globalvariables.Value = childnode.InnerText;
								GlobalVariableList.Add(globalvariables);
							}
							
							globalvariables = new GlobalVariables();
							globalvariables.Variable = "ALLUSERSPROFILE";
							globalvariables.Value = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
							textlog("ALLUSERSPROFILE=" + globalvariables.Value);
							GlobalVariableList.Add(globalvariables);
							
						}
					}
				}
				else {
					textlog("Setting file " + LONGNAME_SETTINGS_FILE + " does not exist - using defaults");
				}
			}
			catch (Exception exc){
				// On this error the constructor returns before any watcher is started.
				MyMessageBox("Error in reading setting xml file \nException message is \n" + exc.Message);
				return;
			}
			
			try {
				// FileInfo splits each configured path into a folder and a file name; an empty
				// path makes the constructor throw, and the catch below reports it.
				FileInfo MyFile = new FileInfo(IPIMP_ACTIVE_COMMAND_FILE);
				CommandCreated.Path = MyFile.DirectoryName;
				CommandCreated.Created += new FileSystemEventHandler(this.CommandFileCreated);
				CommandCreated.Filter = MyFile.Name;
				CommandCreated.EnableRaisingEvents = true;
				textlog("CommandCreated file watcher started");
				
				MyFile = new FileInfo(IPIMP_ACTIVE_PROFILE);
				ActiveProfile.Path = MyFile.DirectoryName;
				ActiveProfile.Changed += new FileSystemEventHandler(this.ProFileChanged);
				ActiveProfile.Filter = MyFile.Name;
				ActiveProfile.EnableRaisingEvents = true;
				textlog("ProFileChanged file watcher started");
				
				MyFile = new FileInfo(IPIMP_ACTION_FILE);
				StreamStart.Path = MyFile.DirectoryName;
				StreamStart.Created += new FileSystemEventHandler(this.StreamStartAction);
				StreamStart.Filter = MyFile.Name;
				StreamStart.EnableRaisingEvents = true;
				textlog("StreamStart file watcher started");

				MyFile = new FileInfo(IPIMP_ACTION_FILE);
				StreamStop.Path = MyFile.DirectoryName;
				StreamStop.Deleted += new FileSystemEventHandler(this.StreamStopAction);
				StreamStop.Filter = MyFile.Name;
				StreamStop.EnableRaisingEvents = true;
				textlog("StreamStop file watcher started");
			}
			catch (Exception e){
				MyMessageBox("Error in activating file watcher - aborting \nException message is \n" + e.Message);
				return;
			}
			
			textlog("Successfully started");

			// Once the watchers start, the constructor never returns. The loop runs on the
			// constructing thread and retries the start whenever the action file exists and
			// nothing is BUSY, which covers a file that was already present or that was created
			// while the watchers were off. Watcher events run on thread-pool threads, at the same
			// time as this loop.
			while (true) {
				Thread.Sleep(15000);
				textlog("sleeptimer BUSY=" + BUSY.ToString());
				if (File.Exists(IPIMP_ACTION_FILE) && BUSY == false) {
					textlog("IPIMP_ACTION_FILE found - starting processing");
					StreamStartActionProcessing();
				}
			}
		}
		
		
		private void StreamStartAction(object sender, System.IO.FileSystemEventArgs e) {
			StreamStartActionProcessing();
		}
		
		private void StreamStartActionProcessing() {
			// The test-and-set is done under the lock so that a watcher event and the polling loop
			// cannot both start a stream.
			lock (BUSYLOCK) {
				if (BUSY == true) {
					textlog("Old Streaming process is running - cannot start new streaming stop it first");
					return;
				}
				BUSY = true;
			}
			
			//sleep to ensure writing of action file has been ready
			disablefilewatchers();
			textlog("Starting Streaming");
			Thread.Sleep(1000);

			string ACTIONTYPE = "";
			try {
				XmlDocument xmldoc = new XmlDocument();
				xmldoc.XmlResolver = null;
				xmldoc.Load(IPIMP_ACTION_FILE);
				XmlElement xmlrootnode = xmldoc.DocumentElement;

				// Only ACTIONTYPE, INPUTFILE and OUTPUTFILE are read, case-insensitively.
				// ACTIONTYPE picks the PROFILES child that profile_process uses, for example
				// <ACTIONTYPE>LiveStream</ACTIONTYPE> matches a <LIVESTREAM> section. If no
				// section matches, EXEC stays empty and nothing is launched.
				foreach (XmlNode node in xmlrootnode.ChildNodes) {
					//set global variables
					textlog("topnode=" + node.Name);
					if (node.Name.ToUpper() == "ACTIONTYPE") {
						ACTIONTYPE = node.InnerText;
						textlog("ACTIONTYPE=" + ACTIONTYPE);
					}
					else if (node.Name.ToUpper() == "INPUTFILE") {
						GlobalVariables GlobalVariable = new GlobalVariables();
						GlobalVariable.Variable = "INPUTFILE";
						GlobalVariable.Value = node.InnerText;
						// Overwrites slot 0 by position; the value stays in place for later runs
						// if a later action file leaves out INPUTFILE.
						GlobalVariableList[0] = GlobalVariable;
						textlog("INPUTFILE=" + GlobalVariable.Value);
					}
					else if (node.Name.ToUpper() == "OUTPUTFILE") {
						GlobalVariables GlobalVariable = new GlobalVariables();
						GlobalVariable.Variable = "OUTPUTFILE";
						GlobalVariable.Value = node.InnerText;
						GlobalVariableList[1] = GlobalVariable;
						textlog("OUTPUTFILE=" + GlobalVariable.Value);
					}
				}
			}
			catch (Exception exc){
				textlog("Error in reading xml file " + IPIMP_ACTION_FILE + " \nException message is \n" + exc.Message);
				enablefilewatchers();
				return;
			}
			
			// Substitution writes to a ".tmp" sibling, so the watched active profile itself is
			// never rewritten.
			if (variable_replacement(IPIMP_ACTIVE_PROFILE, IPIMP_ACTIVE_PROFILE + ".tmp") == false) {
				textlog("Aborting stream start action because of error in substituting global variables");
				enablefilewatchers();
				return;
			}
			
			// Its result only chooses the log line; BUSY stays true after a launch until a stop or
			// processexit clears it.
			if (profile_process(IPIMP_ACTIVE_PROFILE + ".tmp", true, ACTIONTYPE)) {
					textlog("Streaming successfully started");
			}
			enablefilewatchers();
		}
		
		private void StreamStopAction(object sender, System.IO.FileSystemEventArgs e) {
			disablefilewatchers();
			textlog("Stopping Streaming");
			Thread.Sleep(1000); //wait sufficient because action file must be deleted in end user program as stopping  was succesful
			try {
				// Kill throws when app was never started or has already ended, and the catch
				// ignores that.
				app.Kill();
			}
			catch (Exception){
				//Stopping encoding software has most likely exited
			}
			textlog("Streaming successfully stopped");
			enablefilewatchers();
			BUSY = false;
		}

		private void CommandFileCreated(object sender, System.IO.FileSystemEventArgs e) {
			disablefilewatchers();
			textlog("Executing Command");
			Thread.Sleep(1000);
			Process streamprocess = app; //the command's process must not take the place of the encoder that a stream stop kills
			// The && short-circuits, so the COMMAND section runs only if substitution wrote the
			// ".tmp" file.
			bool success = variable_replacement(IPIMP_ACTIVE_COMMAND_FILE, IPIMP_ACTIVE_COMMAND_FILE + ".tmp") && profile_process(IPIMP_ACTIVE_COMMAND_FILE+".tmp", true, "COMMAND");
			// Restoring app keeps the stream's encoder as the process that a stop kills, and
			// processexit ignores the command's process because its sender is no longer app.
			app = streamprocess;
			if (success == false) {
				textlog("Command failed - delete manually\n" + IPIMP_ACTIVE_COMMAND_FILE);
				try {
					// File.Move throws if a ".error" file already exists, and the catch below
					// reports that.
					System.IO.File.Move(IPIMP_ACTIVE_COMMAND_FILE, IPIMP_ACTIVE_COMMAND_FILE + ".error");
				}
				catch (Exception exc){
					MyMessageBox("Error in moving file \n" + IPIMP_ACTIVE_COMMAND_FILE + "\nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
				enablefilewatchers();
			}
			else {
				try {
					System.IO.File.Delete(IPIMP_ACTIVE_COMMAND_FILE);
				}
				catch (Exception exc){
					MyMessageBox("Error in deleting file \n" + IPIMP_ACTIVE_COMMAND_FILE + "\nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
				textlog("Command successfully executed");
				enablefilewatchers();
			}
		}

		private void ProFileChanged(object sender, System.IO.FileSystemEventArgs e) {
			disablefilewatchers();
			textlog("New Profile");
			Thread.Sleep(1000);
			// Passing execute=false only refreshes the settings fields from the VIDEOTRANSCODE
			// section; nothing is launched.
			if (profile_process(IPIMP_ACTIVE_PROFILE, false, "VIDEOTRANSCODE")) {
				//Write USEPROFILER IpimpProfiler file
				try {
					if (USEPROFILER) {
						// For example, COUNTDOWN "" becomes "30", "abc" becomes "29", and "45" is
						// kept; the value is then written as plain text.
						if (COUNTDOWN == "") {
							COUNTDOWN = "30";
						}
						try {
							Convert.ToInt32(COUNTDOWN);
						}
						catch {
							COUNTDOWN = "29";
						}
						
						System.IO.File.WriteAllText(USE_IPIMP_PROFILER_FILE, COUNTDOWN);
						textlog("Writing file " + USE_IPIMP_PROFILER_FILE);
					}
					else {
						if (System.IO.File.Exists(USE_IPIMP_PROFILER_FILE)) {
							System.IO.File.Delete(USE_IPIMP_PROFILER_FILE);
							textlog("Deleting file " + USE_IPIMP_PROFILER_FILE);
						}
					}
				}
				catch (Exception exc){
					MyMessageBox("Error in processing " + USE_IPIMP_PROFILER_FILE + " \nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
				
				//Write MP4 IpimpProfiler file
				string longname_use_mp4_file = Environment.GetEnvironmentVariable("ALLUSERSPROFILE") + @"\IpimpProfiler\MP4.txt";
				try {
					if (System.IO.File.Exists(longname_use_mp4_file)) {
						System.IO.File.Delete(longname_use_mp4_file);
					}
					System.IO.File.WriteAllText(longname_use_mp4_file, MP4);
					textlog("Writing file " + longname_use_mp4_file);
				}
				catch (Exception exc){
					MyMessageBox("Error in processing " + longname_use_mp4_file + " \nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
			}
			textlog("New Profile completed");
			enablefilewatchers();
		}

		#endregion
		
		/// <summary>
		/// Parses processfile and returns false when the file is missing, cannot be parsed, the
		/// executable is absent or older than MINEXECVERSION, or the launch fails. With
		/// execute=false it only refreshes the fields. Otherwise it writes the client file, then
		/// starts EXEC and stores the process in app.
		/// </summary>
		private bool profile_process(string processfile, bool execute, string actiontype) {
			textlog("profile_process "+processfile+" Execute: "+execute.ToString()+" Actiontype="+actiontype);
			try {
				if (File.Exists(processfile)) {
					XmlDocument xmldoc = new XmlDocument();
					xmldoc.XmlResolver = null;
					xmldoc.Load(processfile);
					XmlElement xmlrootnode = xmldoc.DocumentElement;
					// These are reset first so that values from the previous profile do not carry
					// over to this one.
					USEPROFILER = false;
					COUNTDOWN = "";
					EXEC = "";
					ARGS = "";
					WORKDIR = "";
					CLIENT_JAVA_FILE = "";
					MINEXECVERSION = "";
					MP4 = "mp4";
					WAITFOREXIT = false;

					foreach (XmlNode node in xmlrootnode.ChildNodes) {
						//Process general settings
						if (node.Name.ToUpper() == "GENERAL") {
							foreach (XmlNode childnode in node.ChildNodes) {
								if (childnode.Name.ToUpper() == "USEPROFILER") {
									try {
										// Convert.ToBoolean accepts "true" or "false" in any case
										// with surrounding spaces; any other text throws and falls
										// back to false.
										USEPROFILER = Convert.ToBoolean(childnode.InnerText);
									}
									catch {
										textlog("Error: incorrect value found for USEPROFILER setting to false");
										USEPROFILER = false;
									}
									textlog("USEPROFILER=" + USEPROFILER.ToString());
								}
								else if (childnode.Name.ToUpper() == "COUNTDOWN") {
									COUNTDOWN = childnode.InnerText;
									textlog("COUNTDOWN=" + COUNTDOWN);
								}
								else if (childnode.Name.ToUpper() == "MP4") {
									MP4 = childnode.InnerText;
									textlog("MP4=" + MP4);
								}
							}
						}
						//Process program specific settings
						if (node.Name == "PROFILES") {
							foreach (XmlNode childnode in node.ChildNodes) {
								if (childnode.Name.ToUpper() == actiontype.ToUpper()) {
									
									foreach (XmlNode childchildnode in childnode.ChildNodes) {
										if (childchildnode.Name.ToUpper() == "EXEC") {
											EXEC = childchildnode.InnerText;
											textlog("EXEC="+EXEC);
										}
										else if (childchildnode.Name.ToUpper() == "ARGS") {
											ARGS = childchildnode.InnerText;
											textlog("ARGS="+ARGS);
										}
										else if (childchildnode.Name.ToUpper() == "WORKDIR") {
											WORKDIR = childchildnode.InnerText;
											textlog("WORKDIR="+WORKDIR);
										}
										else if (childchildnode.Name.ToUpper() == "CLIENT_JAVA_FILE") {
											CLIENT_JAVA_FILE = childchildnode.InnerText;
											textlog("CLIENT_JAVA_FILE="+CLIENT_JAVA_FILE);
										}
										else if (childchildnode.Name.ToUpper() == "MINEXECVERSION") {
											MINEXECVERSION = childchildnode.InnerText;
											textlog("MINEXECVERSION="+MINEXECVERSION);
										}
										else if (childchildnode.Name.ToUpper() == "MP4") {
											MP4 = childchildnode.InnerText;
											textlog("MP4="+MP4);
										}
										else if (childchildnode.Name.ToUpper() == "COUNTDOWN") {
											COUNTDOWN = childchildnode.InnerText;
											textlog("COUNTDOWN="+COUNTDOWN);
										}
										else if (childchildnode.Name.ToUpper() == "WAITFOREXIT") {
											try {
												WAITFOREXIT = Convert.ToBoolean(childchildnode.InnerText);
											}
											catch {
												textlog("Error: incorrect value found for WAITFOREXIT setting to false");
												WAITFOREXIT = false;
											}
											textlog("WAITFOREXIT=" + WAITFOREXIT.ToString());
										}
									}
								}
							}
						}
					}
				}
				else {
					MyMessageBox("File \n" + processfile + "\n does not exist \n");
					return false;
				}
			}
			catch (Exception exc){
				MyMessageBox("Error in processing file " + processfile + " \nException message is \n" + exc.Message);
				return false;
			}

			if (execute == false) {
				return true;
			}

			

			// The client file is written before the EXEC check, so it is produced even when EXEC
			// is empty or NONE.
			if (CLIENT_JAVA_FILE != "") {
				if (variable_replacement(CLIENT_JAVA_FILE, IPIMP_ACTIVE_JAVA_FILE) == false) {
					textlog("Aborting processing because of error in substituting global variables in client java file " + CLIENT_JAVA_FILE);
					return false;
				}
			}
			//Process Profiler
			textlog("starting execution on server");
			if (EXEC == "" || EXEC.ToUpper() == "NONE") {
				textlog("Executable not defined or NONE - no profiling execution needed");
				return true;
			}

			// Quotes are stripped for the existence check, for example "\"C:\x\enc.exe\"" becomes
			// C:\x\enc.exe; the quoted form stored back in EXEC is used only in messages here.
			string PROGRAM_EXEC = EXEC.Replace("\"", "");
			PROGRAM_EXEC = PROGRAM_EXEC.Replace("'", "");
			if (File.Exists(PROGRAM_EXEC) == false) {
				MyMessageBox("***Error: Program " + PROGRAM_EXEC + " could not be found or has not been installed - aborting");
				return false;
			}
			EXEC = "\"" + PROGRAM_EXEC + "\"";
			try {
				if (MINEXECVERSION != "") {
					System.Diagnostics.FileVersionInfo versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(PROGRAM_EXEC);
					// Only Older blocks the launch, so a version that cannot be parsed, or a null
					// FileVersion (the Error code), lets it continue.
					if (FileVersionComparison(versionInfo.FileVersion, MINEXECVERSION) == (int)CompareFileVersion.Older) {
						MyMessageBox("***Error: Old Program version installed for \n" + EXEC + "\n - update to " + MINEXECVERSION + " first");
						return false;
					}
				}
			}
			catch (Exception exc){
				MyMessageBox("Error in checking File Version\nException message is \n" + exc.Message);
				return false;
			}
			
			// Each launch replaces app, which is why CommandFileCreated saves it and puts it back.
			app = new Process();
			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.FileName = PROGRAM_EXEC;
			startInfo.WorkingDirectory = WORKDIR;
			startInfo.Arguments = ARGS;
			startInfo.UseShellExecute = true;
			this.app.StartInfo = startInfo;

			try {
				app.Start();
				// Exited is wired after Start. With WAITFOREXIT the calling handler blocks here,
				// with the watchers still off, until the program ends.
				app.EnableRaisingEvents = true;
				app.Exited += new EventHandler(processexit);
				if (WAITFOREXIT) {
					app.WaitForExit();
				}
			}
			catch (Exception exc){
				MyMessageBox("Error in starting " + startInfo.FileName  + "\nException message is \n" + exc.Message);
				return false;
			}
			textlog("Process started");
			return true;
		}
		
		
		
		private void processexit(object sender, System.EventArgs e){
			// The check compares by reference, so only the process currently held in app counts as
			// the stream.
			if (sender != app) {
				return; //a command's process that ends after its command leaves the stream alone
			}
			disablefilewatchers();
			
			//Delete Encoding File of succesful completed IPIMP operation
			if (File.Exists(IPIMP_ENCODING_FILE)) {
				try {
					System.IO.File.Delete(IPIMP_ENCODING_FILE);
					textlog(IPIMP_ENCODING_FILE + " deleted");
				}
				catch (Exception exc){
					MyMessageBox("Error in deleting " + IPIMP_ENCODING_FILE + "\nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
			}
			
			//Delete Action File Of succesful completed IPIMP operation
			if (File.Exists(IPIMP_ACTION_FILE) && File.Exists(IPIMP_ACTIVE_COMMAND_FILE) == false) {
				try {
					System.IO.File.Delete(IPIMP_ACTION_FILE);
					textlog(IPIMP_ACTION_FILE + " deleted");
					BUSY = false; //the file watchers are disabled, so no stream stop follows this deletion
				}
				catch (Exception exc){
					MyMessageBox("Error in deleting " + IPIMP_ACTION_FILE + "\nException message is \n" + exc.Message);
					enablefilewatchers();
					return;
				}
			}
			textlog("Process exited by Exit event");
			enablefilewatchers();
		}
		
		/// <summary>
		/// Used in pairs with disablefilewatchers; every exit path of a handler calls it once.
		/// </summary>
		private void enablefilewatchers() {
			try {
				CommandCreated.EnableRaisingEvents = true;
				ActiveProfile.EnableRaisingEvents = true;
				StreamStart.EnableRaisingEvents = true;
				StreamStop.EnableRaisingEvents = true;
				textlog("Filewatchers enabled");
			}
			catch (Exception exc){
				MyMessageBox("Error in activating file watcher - aborting \nException message is \n" + exc.Message);
			}
		}

		private void disablefilewatchers() {
			try {
				CommandCreated.EnableRaisingEvents = false;
				ActiveProfile.EnableRaisingEvents = false;
				StreamStart.EnableRaisingEvents = false;
				StreamStop.EnableRaisingEvents = false;
				textlog("Filewatchers disabled");
			}
			catch (Exception exc){
				MyMessageBox("Error in deactivating file watcher - aborting \nException message is \n" + exc.Message);
			}
		}
		
		/// <summary>
		/// Reads inputfile, replaces each %Variable% with its value in list order, and writes
		/// outputfile. For example, "-i %INPUTFILE%" with INPUTFILE=a.ts becomes "-i a.ts". A value
		/// of NONE in any case aborts only if its pattern occurs in the text. A value that contains
		/// a later variable's pattern is substituted again.
		/// </summary>
		private bool variable_replacement(string inputfile, string outputfile) {
			//read input file
			string text = "";
			try {
				text = System.IO.File.ReadAllText(inputfile);
			}
			catch (Exception exc){
				textlog("Error in reading input file " + inputfile + " \nException message is \n" + exc.Message);
				return false;
			}
			
			//Process variables
			string pattern = "";
			foreach(GlobalVariables globalvariable in GlobalVariableList) {
				pattern = "%" + globalvariable.Variable + "%";
				if (text.Contains(pattern)) {
					if (globalvariable.Value.ToUpper() == "NONE") {
						MyMessageBox("Error in replacing global variable " + pattern + " Global variable is not defined - open profilersetup.exe and define global variable");
						return false;
					}
					try {
						text = text.Replace(pattern, globalvariable.Value);
					}
					catch (Exception exc){
						textlog("Error in replacing global variable " + pattern + " \nException message is \n" + exc.Message);
						return false;
					}
				}
			}
			
			//write output file
			try {
				System.IO.File.WriteAllText(outputfile, text);
			}
			catch (Exception exc){
				textlog("Error in writing output file " + outputfile + " \nException message is \n" + exc.Message);
				return false;
			}
			return true;
		}
		
		private int FileVersionComparison(string version1, string version2) {
			try {
				string[] v1 = version1.Split('.');
				if (v1.Length != 4) {
					return (int)CompareFileVersion.Version1Error;
				}
				for (int i1 = 0; i1 < v1.Length; i1++) {
					try {
						// A part outside Int32's range or not numeric makes Convert throw here,
						// and that is reported as Version1String.
						Convert.ToInt32(v1[i1]);
					}
					catch {
						return (int)CompareFileVersion.Version1String;
					}
				}
				string[] v2 = version2.Split('.');
				if (v2.Length != 4) {
					return (int)CompareFileVersion.Version2Error;
				}
				for (int i2 = 0; i2 < v2.Length; i2++) {
					try {
						Convert.ToInt32(v2[i2]);
					}
					catch {
						return (int)CompareFileVersion.Version2String;
					}
				}

				if (Convert.ToInt32(v1[0]) > Convert.ToInt32(v2[0])) {
					return (int)CompareFileVersion.Newer;
				}
				else if (Convert.ToInt32(v1[0]) < Convert.ToInt32(v2[0])) {
					return (int)CompareFileVersion.Older;
				}
				else if (Convert.ToInt32(v1[1]) > Convert.ToInt32(v2[1])) {
					return (int)CompareFileVersion.Newer;
				}
				else if (Convert.ToInt32(v1[1]) < Convert.ToInt32(v2[1])) {
					return (int)CompareFileVersion.Older;
				}
				else if (Convert.ToInt32(v1[2]) > Convert.ToInt32(v2[2])) {
					return (int)CompareFileVersion.Newer;
				}
				else if (Convert.ToInt32(v1[2]) < Convert.ToInt32(v2[2])) {
					return (int)CompareFileVersion.Older;
				}
				else if (Convert.ToInt32(v1[3]) > Convert.ToInt32(v2[3])) {
					return (int)CompareFileVersion.Newer;
				}
				else if (Convert.ToInt32(v1[3]) < Convert.ToInt32(v2[3])) {
					return (int)CompareFileVersion.Older;
				}
				return (int)CompareFileVersion.Equal;
			}
			catch (Exception err) {
				this.textlog("Error in comparing file versions \n" + version1 + " and " + version2 + "\nException message is \n" + err.Message);
				return (int)CompareFileVersion.Error;
			}
		}
		
		#region "Error and Debug functions"

		/// <summary>
		/// Each line opens the log in append mode, writes and closes it. The text is encoded as
		/// ASCII, so non-ASCII characters become '?'. The timestamp uses a 12-hour hour without
		/// AM/PM, and a CR LF ends each line.
		/// </summary>
		public void textlog(string text) {
			
			if (DEBUG == false) {
				return;
			}
			try {
				FileStream fs = new FileStream(IPIMPPROFILER_LOG_FILE ,FileMode.Append);
				text = DateTime.Now.ToString("hh:mm:ss.ffff") + ": " + text;
				byte[] info = System.Text.Encoding.ASCII.GetBytes(text);
				fs.Write(info, 0, info.Length);
				fs.WriteByte(13);
				fs.WriteByte(10);
				fs.Close();
			}
			catch (Exception exc){
				if (SILENT == false) {
					MessageBox.Show("Could not write log file" + "\nException message is\n" + exc.Message, "Error");
				}
			}
		}
		
		/// <summary>
		/// Unless SILENT, the modal box blocks the calling thread, including a watcher handler,
		/// until it is closed; the text is always logged too.
		/// </summary>
		public void MyMessageBox(string text) {
			if (SILENT == false) {
				MessageBox.Show(text, "IpimpProfiler Error");
			}
			textlog(text);
		}
		#endregion
	}
}
