/*
 * Tests of the installer program and its InstallSetup form. Each test builds a fresh Host, then
 * runs the form's handlers by name and checks the files, log lines, texts and forms that result.
 * Three tests instead run Install.exe under mono as a separate process and look for its window
 * with xdotool. The last three tests call private helpers directly: version comparison, directory
 * copying and log wrapping.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using IpimpProfilerInstall;
using Xunit;

public class InstallTests
{
    /// <summary>
    /// The entry type is looked up by its full name in the assembly that holds InstallSetup, so
    /// that its Main can be called by reflection; if the name is not found, Program is null and the
    /// calls on it fail.
    /// </summary>
    static readonly Type Program = typeof(InstallSetup).Assembly.GetType("IpimpProfiler.Install");

    /// <summary>
    /// Runs xdotool under a 30 second timeout so a search that never matches cannot hang the test.
    /// Standard output is read to its end before WaitForExit, because waiting first can block on a
    /// full pipe. The result is trimmed so a window id has no trailing newline.
    /// </summary>
    static string Xdotool(string args)
    {
        var p = Process.Start(new ProcessStartInfo("timeout", "30 xdotool " + args) { UseShellExecute = false, RedirectStandardOutput = true });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Trim();
    }

    /// <summary>
    /// The path is quoted because the release folder may contain spaces; the working directory is
    /// the release folder, so files the installer opens by relative name are found there.
    /// </summary>
    static Process StartInstall(Host host)
    {
        return Process.Start(new ProcessStartInfo("mono", "\"" + host.Release + "/Install.exe\"") { UseShellExecute = false, WorkingDirectory = host.Release });
    }

    /// <summary>
    /// The first run must open the license form first; accepting it must lead to InstallSetup. The
    /// text box content shows that the license text was loaded.
    /// </summary>
    [Fact]
    public void StartShowsTheLicenceAndOnlyAfterAcceptTheInstaller()
    {
        using (var host = new Host())
        {
            var opened = new System.Collections.Generic.List<Form>();
            Ui.Answering(DialogResult.OK, () => Ui.Call(Program, "Main", (object)new string[0]), form =>
            {
                opened.Add(form);
                if (form is ShowLicense.License) Ui.Get<Button>(form, "buttonAccept").PerformClick();
                else form.Close();
            });
            Assert.IsType<ShowLicense.License>(opened[0]);
            Assert.Contains("without warranty", Ui.Get<TextBox>(opened[0], "textBoxLicense").Text);
            Assert.IsType<InstallSetup>(opened[1]);

            // From the host root no license.txt is found, so the second run shows only the abort
            // text and opens no form: the count stays at 2.
            Directory.SetCurrentDirectory(host.Root);
            var texts = Ui.Answering(DialogResult.OK, () => Ui.Call(Program, "Main", (object)new string[0]), form => opened.Add(form));
            Assert.Equal(new[] { "License file license.txt not found - aborting installation" }, texts);
            Assert.Equal(2, opened.Count);
        }
    }

    /// <summary>
    /// Escape reaches Decline because the License form sets buttonDecline as its CancelButton. The
    /// process must end with exit code 1, and the installer log stays empty because the installer
    /// window never ran.
    /// </summary>
    [Fact]
    public void DeclineEndsTheProgramWithoutTheInstaller()
    {
        using (var host = new Host())
        {
            Process install = StartInstall(host);
            // --sync waits until the window exists; if several windows match, only the first id is
            // used.
            string window = Xdotool("search --sync --name \"IpimpProfiler License\"").Split('\n')[0];
            Xdotool("key --window " + window + " Escape");
            Assert.True(install.WaitForExit(10000));
            Assert.Equal(1, install.ExitCode);
            Assert.Equal("", host.InstallerLog);
        }
    }

    /// <summary>
    /// A process named Install is already running, so the started copy must quit within 10 seconds
    /// without showing a license.
    /// </summary>
    [Fact]
    public void OnlyOneCopyRuns()
    {
        using (var host = new Host())
        {
            Process running = host.StartNative("Install");
            Host.Wait(() => Process.GetProcessesByName("Install").Length > 0);
            Process install = StartInstall(host);
            Assert.True(install.WaitForExit(10000));
            running.Kill();
            // Without --sync the search returns at once, so empty output means that no license
            // window exists.
            Assert.Equal("", Xdotool("search --name \"IpimpProfiler License\""));
        }
    }

    /// <summary>
    /// iPiMP is found first as PROGRAMFILES\iPiMP. With PROGRAMFILES pointing at a folder that has
    /// none, it is found two levels above the registered TV Server folder. With no valid TV Server
    /// folder, the text box reads NOT_DEFINED. The data and backup folders are created by the
    /// constructor.
    /// </summary>
    [Fact]
    public void InstallerWindowFindsIpimpAndCreatesTheDataFolders()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            Assert.Equal(host.ProgramFiles + "\\iPiMP", Ui.Get<TextBox>(form, "textBoxTVP").Text);
            Assert.True(Directory.Exists(host.Data) && Directory.Exists(host.Backup));
            Assert.Contains("iPiMP installation detected", host.InstallerLog);
            Assert.Contains("Could not change ACL", host.InstallerLog);
            Assert.Contains(Ui.Get<ListBox>(form, "listBox1").Items.Cast<string>(), line => line.StartsWith("iPiMP installation detected"));

            // Without PROGRAMFILES\iPiMP the TV Server folder from the registry leads to it.
            Environment.SetEnvironmentVariable("PROGRAMFILES", host.Root);
            form = new InstallSetup(false, false);
            Assert.Equal(host.TvServer + "\\..\\..\\iPiMP", Ui.Get<TextBox>(form, "textBoxTVP").Text);

            Host.RegisterTvServer(host.Root + "/missing");
            form = new InstallSetup(false, false);
            Assert.Equal("NOT_DEFINED", Ui.Get<TextBox>(form, "textBoxTVP").Text);
            Assert.Contains("No installation has been detected", host.InstallerLog);
        }
    }

    /// <summary>
    /// The folder button must store the folder of the chosen uninst.exe, not the file path.
    /// </summary>
    [Fact]
    public void FolderButtonTakesTheFolderOfUninstExe()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            Ui.Answering(DialogResult.OK, () => Ui.Click(form, "buttonTVP_Click"), dialog =>
            {
                // The dialog starts in the folder it was last closed in, or else Desktop: either may be gone.
                var places = dialog.Controls.Cast<Control>().Single(c => c.GetType().Name == "PopupButtonPanel");
                Ui.Call(places.Controls.Cast<Control>().Single(c => c.Text == "Personal"), "OnClick", EventArgs.Empty);
                // The editable combo box, with DropDown style, is the file name box; the filter
                // box is not editable.
                dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = host.Ipimp + "/uninst.exe";
                dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });
            Assert.Equal(host.Ipimp, Ui.Get<TextBox>(form, "textBoxTVP").Text);

            // Cancelling the dialog yields an error text and resets the text box to NOT_DEFINED.
            var texts = Ui.Answering(DialogResult.OK, () => Ui.Click(form, "buttonTVP_Click"), dialog => dialog.DialogResult = DialogResult.Cancel);
            Assert.Equal(new[] { "Error: File Path Folder for IPIMP_FOLDER was not found in openFileDialogPathProgram" }, texts);
            Assert.Equal("NOT_DEFINED", Ui.Get<TextBox>(form, "textBoxTVP").Text);
        }
    }

    /// <summary>
    /// The confirmation text must match exactly, including the newline and the trailing space.
    /// After the install, the listed release files must be in the iPiMP Aspx folder. The backup
    /// must hold the functions.js that was there before. config.xml must be kept as config.xml.org.
    /// The user's profile must be copied into the backup. The default profile and the profiler
    /// program must be in place.
    /// </summary>
    [Fact]
    public void InstallButtonCopiesTheReleaseBacksUpAndStartsSetup()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            host.Write(host.Data + "/Profiles/mine.ipimp", "mine");
            var texts = Ui.Answering(DialogResult.Yes, () => Ui.Click(form, "buttoninstall_Click"));
            Assert.Equal(new[] { "Do you want to install IpimpProfiler?\nYes is recommended " }, texts);
            Assert.Contains("Plugin installation succeeded", host.InstallerLog);

            foreach (string file in new[] { "bin/uWiMPweb.dll", "iPhone/Default.aspx", "iPhone/Scripts/functions.js", "iPhone/Scripts/ProfilerClient.js", "iPhone/Profiler/Default.aspx" })
                Assert.Equal(File.ReadAllText(host.Release + "/iPiMP/Aspx/" + file), host.Read(host.Ipimp + "/Aspx/" + file));
            Assert.Contains("Stand-in for the web remote's own functions.js", host.Read(host.Backup + "/Aspx/iPhone/Scripts/functions.js"));
            Assert.Contains("<config />", host.Read(host.Ipimp + "/Aspx/config.xml.org"));
            Assert.Equal("mine", host.Read(host.Backup + "/IpimpProfiler/Profiles/mine.ipimp"));
            Assert.True(File.Exists(host.Data + "/Profiles/Default.ipimp"));
            Assert.True(File.Exists(host.Ipimp + "/Utilities/IpimpProfiler/IpimpProfiler.exe"));

            // The Setup it started writes the settings.
            Assert.True(Host.Wait(() => File.Exists(host.Data + "/IpimpProfilerSettings.xml"), 30), host.InstallerLog + host.Log);

            // A newer release installed over this one keeps the originals in the backup.
            host.Write(host.Release + "/iPiMP/Aspx/iPhone/Scripts/functions.js", "newer release");
            // On the second install the installed functions.js is replaced, but the backup is not
            // overwritten and still holds the pre-install content.
            Ui.Answering(DialogResult.Yes, () => Ui.Click(form, "buttoninstall_Click"));
            Assert.Equal("newer release", host.Read(host.Ipimp + "/Aspx/iPhone/Scripts/functions.js"));
            Assert.Contains("Stand-in for the web remote's own functions.js", host.Read(host.Backup + "/Aspx/iPhone/Scripts/functions.js"));
        }
    }

    /// <summary>
    /// The three stops are checked in this order: the No answer first, then a web services dll with
    /// the wrong version, then no dll at all.
    /// </summary>
    [Fact]
    public void InstallStopsOnAMissingOrOldIpimpAndWhenNotConfirmed()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            Ui.Answering(DialogResult.No, () => Ui.Click(form, "buttoninstall_Click"));
            Assert.Contains("Installation aborted by user", host.InstallerLog);

            string dll = host.Ipimp + "/Aspx/bin/uWiMPMPWebServices.dll";
            // Copying the core library over the dll gives it that library's file version, which
            // the installer must report as an old iPiMP.
            File.Copy(typeof(object).Assembly.Location, dll, true);
            Ui.Answering(DialogResult.Yes, () => Ui.Click(form, "buttoninstall_Click"));
            Assert.Contains("Error: Old iPiMP Version installed", host.InstallerLog);

            File.Delete(dll);
            Ui.Answering(DialogResult.Yes, () => Ui.Click(form, "buttoninstall_Click"));
            Assert.Contains("Error: No iPiMP Version installed", host.InstallerLog);
            // With no dll, nothing is copied: the Utilities folder is never created.
            Assert.False(Directory.Exists(host.Ipimp + "/Utilities"));
        }
    }

    /// <summary>
    /// With the install argument set, exactly one text, the question, is shown. The install runs
    /// and the form closes on its own, so Application.Run returns.
    /// </summary>
    [Fact]
    public void InstallArgumentInstallsAfterTheQuestionAndCloses()
    {
        using (var host = new Host())
        {
            var texts = Ui.Answering(DialogResult.Yes, () => Application.Run(new InstallSetup(true, false)));
            Assert.Single(texts);
            Assert.Contains("Plugin installation succeeded", host.InstallerLog);
            Assert.True(File.Exists(host.Ipimp + "/Utilities/IpimpProfiler/IpimpProfilerSetup.exe"));
        }
    }

    /// <summary>
    /// The setup writes a backup, a saved config, profiler files, a user profile and the autostart
    /// shortcut. The button with a No answer must change none of them, as the remaining shortcut
    /// shows. The uninstall argument must ask nothing: no texts at all. Then the original
    /// functions.js is restored, config.xml.org goes back to config.xml, and the user's profile
    /// moves to the backup. The profiler files, the data folder and the shortcut are removed.
    /// </summary>
    [Fact]
    public void UninstallRestoresAndRemovesAndAsksOnlyFromTheButton()
    {
        using (var host = new Host())
        {
            host.Write(host.Backup + "/Aspx/iPhone/Scripts/functions.js", "original");
            host.Write(host.Ipimp + "/Aspx/config.xml.org", "original config");
            host.Write(host.Ipimp + "/Aspx/iPhone/Scripts/ProfilerClient.js", "profiler");
            host.Write(host.Ipimp + "/Aspx/iPhone/Profiler/Default.aspx", "profiler");
            host.Write(host.Ipimp + "/Utilities/IpimpProfiler/IpimpProfiler.exe", "profiler");
            host.Write(host.Data + "/Profiles/mine.ipimp", "mine");
            File.WriteAllText(Host.Shortcut, "shortcut");

            var form = new InstallSetup(false, false);
            Ui.Answering(DialogResult.No, () => Ui.Click(form, "buttonuninstall_Click"));
            Assert.Contains("Uninstall aborted by user", host.InstallerLog);
            Assert.True(File.Exists(Host.Shortcut));

            var texts = Ui.Answering(DialogResult.No, () => Application.Run(new InstallSetup(false, true)));
            Assert.Empty(texts);
            Assert.Contains("IpimpProfiler deinstallation succeeded", host.InstallerLog);
            Assert.Equal("original", host.Read(host.Ipimp + "/Aspx/iPhone/Scripts/functions.js"));
            Assert.Equal("original config", host.Read(host.Ipimp + "/Aspx/config.xml"));
            Assert.Equal("mine", host.Read(host.Backup + "/Utilities/IpimpProfiler/Profiles/mine.ipimp"));
            Assert.False(File.Exists(host.Ipimp + "/Aspx/config.xml.org"));
            Assert.False(File.Exists(host.Ipimp + "/Aspx/iPhone/Scripts/ProfilerClient.js"));
            Assert.False(Directory.Exists(host.Ipimp + "/Aspx/iPhone/Profiler"));
            Assert.False(Directory.Exists(host.Ipimp + "/Utilities/IpimpProfiler"));
            Assert.False(Directory.Exists(host.Data));
            Assert.False(File.Exists(Host.Shortcut));
        }
    }

    /// <summary>
    /// Ticking the box writes a shortcut whose first line is the profiler's path. A new form reads
    /// the box as ticked because the shortcut exists. Unticking deletes the shortcut.
    /// </summary>
    [Fact]
    public void AutostartBoxCreatesAndDeletesTheShortcut()
    {
        using (var host = new Host())
        {
            File.Delete(Host.Shortcut);
            var form = new InstallSetup(false, false);
            var box = Ui.Get<CheckBox>(form, "checkBoxautostartsingleuser");
            box.Checked = true;
            Assert.Equal(host.ProgramFiles + "\\iPiMP\\Utilities\\IpimpProfiler\\IpimpProfiler.exe", File.ReadAllLines(Host.Shortcut)[0]);
            Assert.True(Ui.Get<CheckBox>(new InstallSetup(false, false), "checkBoxautostartsingleuser").Checked);
            box.Checked = false;
            Assert.False(File.Exists(Host.Shortcut));
        }
    }

    /// <summary>
    /// While IpimpProfiler.pdf exists in the current folder it is tried first. Opening fails here,
    /// so its path appears in the text.
    /// </summary>
    [Fact]
    public void ReadMeOpensThePdfOfTheCurrentFolderElseTheUserFolders()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            var texts = Ui.Answering(DialogResult.OK, () => Ui.Click(form, "button1_Click"));
            Assert.Equal(new[] { "Could not open \\IpimpProfiler.pdf" }, texts);
            // Once that pdf is gone, the BackupSettings pdf under the NOT_DEFINED folder is tried
            // instead.
            File.Delete("IpimpProfiler.pdf");
            texts = Ui.Answering(DialogResult.OK, () => Ui.Click(form, "button1_Click"));
            Assert.Equal(new[] { "Could not open \\NOT_DEFINED\\Installer\\BackupSettings\\BackupSettings.pdf" }, texts);
        }
    }

    [Fact]
    public void ExitClosesTheInstaller()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            // The Exit handler runs on the form once it is shown. After Application.Run returns,
            // the form must be hidden.
            Ui.Answering(DialogResult.OK, () => Application.Run(form), shown => Ui.Click(shown, "buttonExit_Click"));
            Assert.False(form.Visible);
        }
    }

    /// <summary>
    /// Both classes carry their own FileVersionComparison and must give the same results. They
    /// return 1, -1 or 0 for greater, lower or equal versions. They return 90 or 91 when the first
    /// version has fewer than four parts or a non-numeric part. They return 92 or 93 for the same
    /// faults in the second version.
    /// </summary>
    [Fact]
    public void FileVersionComparisonOfInstallerAndProfiler()
    {
        foreach (Type type in new[] { typeof(InstallSetup), typeof(IpimpProfiler.Profileprocessing.Profileprocessing) })
        {
            // The object is made without running its constructor, so no form or file setup
            // happens. Its finalizer is suppressed because the object was never initialized.
            object o = FormatterServices.GetUninitializedObject(type);
            GC.SuppressFinalize(o);
            Func<string, string, int> compare = (a, b) => (int)Ui.Call(o, "FileVersionComparison", a, b);
            Assert.Equal(1, compare("5.1.0.1", "5.1.0.0"));
            Assert.Equal(-1, compare("5.0.9.9", "5.1.0.0"));
            Assert.Equal(0, compare("5.1.0.0", "5.1.0.0"));
            Assert.Equal(90, compare("5.1.0", "5.1.0.0"));
            Assert.Equal(91, compare("5.1.x.0", "5.1.0.0"));
            Assert.Equal(92, compare("5.1.0.0", "5"));
            Assert.Equal(93, compare("5.1.0.0", "5.b.0.0"));
        }
    }

    /// <summary>
    /// With the three flags false, the existing a.txt stays "old" and the sub folder is not copied.
    /// With the first and third flags true, a.txt is overwritten and sub/c.txt is copied. The
    /// read-only b.txt is left "old" without an exception. A missing source must throw
    /// DirectoryNotFoundException.
    /// </summary>
    [Fact]
    public void DirectoryCopyKeepsOrOverwritesSkipsReadOnlyAndRecursesByName()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            string from = host.Root + "/from", to = host.Root + "/to";
            host.Write(from + "/a.txt", "new");
            host.Write(from + "/b.txt", "new");
            host.Write(from + "/sub/c.txt", "new");
            host.Write(to + "/a.txt", "old");
            host.Write(to + "/b.txt", "old");
            File.SetAttributes(to + "/b.txt", FileAttributes.ReadOnly);

            Ui.Call(form, "DirectoryCopy", from, to, "*", false, false, false);
            Assert.Equal("old", host.Read(to + "/a.txt"));
            Assert.False(Directory.Exists(to + "/sub"));

            Ui.Call(form, "DirectoryCopy", from, to, "*", true, false, true);
            Assert.Equal("new", host.Read(to + "/a.txt"));
            Assert.Equal("old", host.Read(to + "/b.txt"));
            Assert.Equal("new", host.Read(to + "/sub/c.txt"));

            Assert.Throws<DirectoryNotFoundException>(() => Ui.Call(form, "DirectoryCopy", host.Root + "/none", to, "*", true, false, false));
        }
    }

    /// <summary>
    /// The list is cleared so that only this call's lines are compared.
    /// </summary>
    [Fact]
    public void LogLinesWrapAt70Columns()
    {
        using (var host = new Host())
        {
            var form = new InstallSetup(false, false);
            var items = Ui.Get<ListBox>(form, "listBox1").Items;
            items.Clear();
            // Worked example: the first line is 60 a's, a space and 39 b's, 100 characters. It
            // breaks at the space into 60 a's and "+  " plus " bbb…" (the space stays). The 75 c's
            // have no space, so they break hard after 69, leaving "+  " plus 6 c's.
            Ui.Call(form, "textoutputdebug", new string('a', 60) + " " + new string('b', 39) + "\n" + new string('c', 75));
            Assert.Equal(new[] { new string('a', 60), "+   " + new string('b', 39), new string('c', 69), "+  cccccc" }, items.Cast<string>());
        }
    }
}
