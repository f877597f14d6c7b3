/*
 * Tests of the profiler process. Each test writes settings and an active profile into the host's
 * data folder, starts the profiler, and waits for its log lines. It then writes or deletes the
 * action file or a command file and checks the processes started, the files written and the log.
 * Profile, Section and Action build the XML texts the profiler reads.
 */
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

public class ProfilerTests
{
    /// <summary>
    /// Builds the whole profile: GENERAL holds global options, and PROFILES holds one Section per
    /// action type.
    /// </summary>
    static string Profile(string general, string profiles)
    {
        return "<PROFILE><GENERAL>" + general + "</GENERAL><PROFILES>" + profiles + "</PROFILES></PROFILE>";
    }

    /// <summary>
    /// One profile entry named after an action type. For example, Section("X", "NONE") gives
    /// "&lt;X&gt;&lt;EXEC&gt;NONE&lt;/EXEC&gt;&lt;/X&gt;". The extra text is appended unescaped as
    /// more child elements, such as ARGS or WORKDIR.
    /// </summary>
    static string Section(string name, string exec, string more = "")
    {
        return "<" + name + "><EXEC>" + exec + "</EXEC>" + more + "</" + name + ">";
    }

    /// <summary>
    /// Fixed input and output names, so tests can expect in.ts and out.mp4 wherever %INPUTFILE% and
    /// %OUTPUTFILE% are substituted.
    /// </summary>
    static string Action(string type)
    {
        return "<ACTION><ACTIONTYPE>" + type + "</ACTIONTYPE><INPUTFILE>in.ts</INPUTFILE><OUTPUTFILE>out.mp4</OUTPUTFILE></ACTION>";
    }

    static string ActionFile(Host host) { return host.Data + "/IpimpProfilerStartAction.xml"; }

    /// <summary>
    /// The order matters. The settings file is written first, and the Setup form that writes it is
    /// disposed at once. Then the profile is written. The profiler starts only after both, and the
    /// call returns once "Successfully started" is logged.
    /// </summary>
    static void Start(Host host, string profile)
    {
        host.Settings().Dispose();
        host.Write(host.Data + "/active_profile.ipimp", profile);
        host.WaitLog(() => host.StartProfiler(), "Successfully started");
    }

    /// <summary>
    /// Without the settings file, the profiler thread must end within 10 seconds. It must stop
    /// before it ever gets to activating the watchers.
    /// </summary>
    [Fact]
    public void StartAbortsWithoutSettingsElseWatchesAndPolls()
    {
        using (var host = new Host())
        {
            Directory.CreateDirectory(host.Data);
            Assert.True(host.StartProfiler().Join(10000));
            Assert.Contains("No Setting File defined", host.Log);
            Assert.DoesNotContain("Error in activating file watcher - aborting", host.Log);
        }
        using (var host = new Host())
        {
            Directory.CreateDirectory(host.Data);
            // The action file exists before the profiler starts, so it must be found by polling,
            // not by a file change.
            host.Write(ActionFile(host), Action("VIDEOTRANSCODE"));
            Start(host, Profile("", Section("VIDEOTRANSCODE", "NONE")));
            Assert.Contains("StreamStop file watcher started", host.Log);
            host.WaitLog(() => { }, "IPIMP_ACTION_FILE found - starting processing");
        }
    }

    /// <summary>
    /// An empty COUNTDOWN writes 30 to UseIpimpProfiler.txt, and MP4 ts is written as-is. Turning
    /// the profiler off deletes that file and writes mp4.
    /// </summary>
    [Fact]
    public void NewProfileWritesCountdownAndMp4()
    {
        using (var host = new Host())
        {
            Start(host, "");
            string use = host.Data + "/UseIpimpProfiler.txt";
            string mp4 = host.Data + "/MP4.txt";
            host.Write(host.Data + "/active_profile.ipimp", Profile("<USEPROFILER>true</USEPROFILER><COUNTDOWN></COUNTDOWN><MP4>ts</MP4>", ""));
            Assert.True(Host.Wait(() => host.Read(use) == "30" && host.Read(mp4) == "ts"));
            Thread.Sleep(1500);
            host.Write(host.Data + "/active_profile.ipimp", Profile("<USEPROFILER>false</USEPROFILER>", ""));
            Assert.True(Host.Wait(() => !File.Exists(use) && host.Read(mp4) == "mp4"));
        }
    }

    /// <summary>
    /// Only VIDEOTRANSCODE is run. The exec must start in WORKDIR with its arguments substituted:
    /// in.ts, out.mp4 and the user name tester. The client file is copied as ProfilerClient.js with
    /// variables filled in. The substituted profile is kept as active_profile.ipimp.tmp. The action
    /// file and the encoding file are removed afterwards.
    /// </summary>
    [Fact]
    public void StreamStartRunsTheActionTypesExecWithItsArgsInItsWorkdir()
    {
        using (var host = new Host())
        {
            string client = host.Write(host.Root + "/client.js", "var user = '%USERNAME%';");
            Start(host, Profile("", Section("AUDIOTRANSCODE", "/missing") + Section("EXITING", "/bin/sleep", "<ARGS>1</ARGS>")
                + Section("VIDEOTRANSCODE", "/bin/sh", "<ARGS>-c \"echo %INPUTFILE% %OUTPUTFILE% %USERNAME% > encoded.txt\"</ARGS><WORKDIR>" + host.Root
                    + "</WORKDIR><WAITFOREXIT>true</WAITFOREXIT><CLIENT_JAVA_FILE>" + client + "</CLIENT_JAVA_FILE>")));
            string encoding = host.Write(host.Data + "/IpimpProfilerEncoding.txt", "encoding");
            host.WaitLog(() => host.Write(ActionFile(host), Action("VIDEOTRANSCODE")), "Streaming successfully started", "Filewatchers enabled");
            Assert.Equal("in.ts out.mp4 tester\n", host.Read(host.Root + "/encoded.txt"));
            Assert.Equal("var user = 'tester';", host.Read(host.Data + "/ProfilerClient.js"));
            Assert.Contains("echo in.ts out.mp4 tester", host.Read(host.Data + "/active_profile.ipimp.tmp"));
            Assert.True(Host.Wait(() => !File.Exists(ActionFile(host)) && !File.Exists(encoding)));

            // The encoder ended by itself, so the next stream starts; when its encoding file can't be
            // deleted at its end, the watchers still see the stop.
            host.Write(encoding, "encoding");
            // chattr +i makes the encoding file immutable, so deleting it fails. The finally
            // clears the flag so the file can be removed later even if a wait fails.
            Process.Start("chattr", "+i \"" + encoding + "\"").WaitForExit();
            try
            {
                host.WaitLog(() => host.Write(ActionFile(host), Action("EXITING")), "Streaming successfully started", "Error in deleting", "Filewatchers enabled");
                host.WaitLog(() => File.Delete(ActionFile(host)), "Streaming successfully stopped");
            }
            finally { Process.Start("chattr", "-i \"" + encoding + "\"").WaitForExit(); }
        }
    }

    [Fact]
    public void StreamStartStopsOnNoneVariableMissingOrOldExecAndRunsNothingForNone()
    {
        using (var host = new Host())
        {
            string client = host.Write(host.Root + "/client.js", "var ip = '%WANIP%';");
            string old = host.Ipimp + "/Aspx/bin/uWiMPMPWebServices.dll";
            Start(host, Profile("", Section("NOVARIABLE", "NONE", "<CLIENT_JAVA_FILE>" + client + "</CLIENT_JAVA_FILE>")
                + Section("MISSING", host.Root + "/missing.exe") + Section("OLD", old, "<MINEXECVERSION>5.2.0.0</MINEXECVERSION>") + Section("NOEXEC", "NONE")));
            foreach (var expected in new[] {
                new[] { "NOVARIABLE", "Error in replacing global variable %WANIP% Global variable is not defined" },
                new[] { "MISSING", "could not be found or has not been installed - aborting" },
                new[] { "OLD", "Old Program version installed" },
                new[] { "NOEXEC", "Executable not defined or NONE - no profiling execution needed" } })
            {
                // Each round starts a stream, waits for its message, then deletes the action file
                // and waits for the stop before the next round.
                host.WaitLog(() => host.Write(ActionFile(host), Action(expected[0])), expected[1], "Filewatchers enabled");
                host.WaitLog(() => File.Delete(ActionFile(host)), "Streaming successfully stopped", "Filewatchers enabled");
                Thread.Sleep(300);
            }
        }
    }

    /// <summary>
    /// The unusual argument 4321 makes the encoder's process unique to find. The pattern joins
    /// program and argument with a NUL, as a Linux command line does.
    /// </summary>
    [Fact]
    public void StreamStopKillsTheEncoder()
    {
        using (var host = new Host())
        {
            Start(host, Profile("", Section("VIDEOTRANSCODE", "/bin/sleep", "<ARGS>4321</ARGS>")));
            host.WaitLog(() => host.Write(ActionFile(host), Action("VIDEOTRANSCODE")), "Streaming successfully started", "Filewatchers enabled");
            Assert.Single(host.ProcessesUnder("sleep\u00004321"));

            // A command that succeeds meanwhile leaves the stream running: the poll starts no second one.
            host.WaitLog(() => host.Write(host.Data + "/active_command.ipimp", Profile("", Section("COMMAND", "/bin/true"))),
                "Command successfully executed", "sleeptimer BUSY=True");
            Assert.Single(host.ProcessesUnder("sleep\u00004321"));
            host.WaitLog(() => File.Delete(ActionFile(host)), "Streaming successfully stopped");
            // After the stop, the encoder must be gone within 5.
            Assert.True(Host.Wait(() => !host.ProcessesUnder("sleep\u00004321").Any(), 5));
        }
    }

    /// <summary>
    /// A successful command is run in its WORKDIR and its file is deleted. A failing one is renamed
    /// to .error.
    /// </summary>
    [Fact]
    public void CommandRunsAndIsDeletedOrRenamedOnFailure()
    {
        using (var host = new Host())
        {
            Start(host, "");
            string command = host.Data + "/active_command.ipimp";
            host.WaitLog(() => host.Write(command, Profile("", Section("COMMAND", "/bin/sh", "<ARGS>-c \"echo %USERNAME% > command.txt\"</ARGS><WORKDIR>"
                + host.Root + "</WORKDIR><WAITFOREXIT>true</WAITFOREXIT>"))), "Command successfully executed");
            Assert.Equal("tester\n", host.Read(host.Root + "/command.txt"));
            Assert.False(File.Exists(command));

            // A variable valued None fails the command: the earlier command's file is not run again.
            File.Delete(host.Root + "/command.txt");
            Thread.Sleep(1500);
            // %WANIP% is None, so the command fails before it runs and no command.txt appears. The
            // .error file is deleted so the last check sees only the new one.
            host.WaitLog(() => host.Write(command, Profile("", Section("COMMAND", "/bin/sh", "<ARGS>-c \"echo %WANIP% > command.txt\"</ARGS><WORKDIR>"
                + host.Root + "</WORKDIR><WAITFOREXIT>true</WAITFOREXIT>"))), "Command failed");
            Assert.False(File.Exists(host.Root + "/command.txt"));
            File.Delete(command + ".error");

            Thread.Sleep(1500);
            // A missing executable also fails, and the command file must end up renamed to .error.
            host.WaitLog(() => host.Write(command, Profile("", Section("COMMAND", "/missing"))), "Command failed");
            Assert.True(Host.Wait(() => File.Exists(command + ".error")));
            Assert.False(File.Exists(command));
        }
    }
}
