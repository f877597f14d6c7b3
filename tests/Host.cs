using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// One test's own Windows-like host in a temp folder, laid out as stubs/host.sh lays it out:
// Program Files with the stand-in iPiMP and TV Server, ProgramData, a copy of the release folder
// as the current folder, the environment variables and the registry value the programs read.
public sealed class Host : IDisposable
{
    public static readonly string Repo = FindRepo();
    public const string Shortcut = "/IpimpProfiler.lnk";
    static readonly string Path0 = Path.Combine(Repo, "stubs") + ":" + Environment.GetEnvironmentVariable("PATH");
    public readonly string Root, ProgramFiles, Ipimp, TvServer, ProgramData, Data, Backup, Release;
    readonly List<Thread> threads = new List<Thread>();

    static Host()
    {
        // Read once by Mono at the first registry access; children inherit it.
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "ipimp-registry"));
    }

    public Host()
    {
        Root = Path.Combine(Path.GetTempPath(), "ipimp-" + Guid.NewGuid().ToString("N"));
        CopyTree(Path.Combine(Repo, "stubs", "host"), Root);
        ProgramFiles = Path.Combine(Root, "Program Files");
        Ipimp = Path.Combine(ProgramFiles, "iPiMP");
        TvServer = Path.Combine(ProgramFiles, "Team MediaPortal", "MediaPortal TV Server");
        ProgramData = Path.Combine(Root, "ProgramData");
        Data = Path.Combine(ProgramData, "IpimpProfiler");
        Backup = Path.Combine(ProgramData, "IpimpProfilerBackup");
        Release = Path.Combine(Root, "release");
        Directory.CreateDirectory(TvServer);
        Directory.CreateDirectory(ProgramData);
        CopyTree(Path.Combine(Repo, "release"), Release);
        Environment.SetEnvironmentVariable("PATH", Path0);
        Environment.SetEnvironmentVariable("PROGRAMFILES", ProgramFiles);
        foreach (string name in new[] { "ALLUSERSPROFILE", "AllUsersProfile" })
            Environment.SetEnvironmentVariable(name, ProgramData);
        foreach (string name in new[] { "USERNAME", "UserName" })
            Environment.SetEnvironmentVariable(name, "tester");
        RegisterTvServer(TvServer);
        Directory.SetCurrentDirectory(Release);
    }

    public static void RegisterTvServer(string folder)
    {
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\MediaPortal TV Server"))
        {
            key.SetValue("InstallPath", folder);
            key.Flush(); // started programs read it from the file
        }
    }

    // Reads without keeping the programs from writing the file meanwhile (they share it for reading only).
    public string Read(string path)
    {
        if (!File.Exists(path)) return "";
        using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            return reader.ReadToEnd();
    }

    public string Log { get { return Read(Path.Combine(Data, "IpimpProfiler.log")); } }

    public string InstallerLog { get { return Read(Path.Combine(Release, "Installer.log")); } }

    public string Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    // The settings file as Setup writes it on its first start.
    public IpimpProfilerSetup.Setup Settings()
    {
        Directory.CreateDirectory(Data);
        return new IpimpProfilerSetup.Setup();
    }

    // Starts the profiler as its Main does, with silent=true, on a thread of its own.
    public Thread StartProfiler()
    {
        var thread = new Thread(() => new IpimpProfiler.Profileprocessing.Profileprocessing(new[] { "silent=true" }));
        thread.IsBackground = true;
        threads.Add(thread);
        thread.Start();
        return thread;
    }

    // Waits until the profiler's log gains the texts, in this order, after what it held before.
    public void WaitLog(Action action, params string[] texts)
    {
        int mark = Log.Length;
        action();
        Func<bool> logged = () =>
        {
            int at = mark;
            foreach (string text in texts)
            {
                at = Log.IndexOf(text, Math.Min(at, Log.Length));
                if (at < 0) return false;
            }
            return true;
        };
        Assert.True(Wait(logged), "log lacks: " + string.Join(", ", texts) + "\n" + Log.Substring(Math.Min(mark, Log.Length)));
    }

    public static bool Wait(Func<bool> condition, int seconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (!condition())
        {
            if (clock.Elapsed.TotalSeconds > seconds) return false;
            Thread.Sleep(100);
        }
        return true;
    }

    // A native process under the given name (a copy of sleep), as the programs see a running copy.
    public Process StartNative(string name)
    {
        string program = Path.Combine(Root, name);
        File.Copy("/bin/sleep", program);
        Process.Start("chmod", "+x \"" + program + "\"").WaitForExit();
        return Process.Start(program, "30");
    }

    // The processes whose command line holds the text, such as this host's folder.
    public IEnumerable<int> ProcessesUnder(string text)
    {
        foreach (string dir in Directory.GetDirectories("/proc"))
        {
            int pid;
            string cmdline;
            if (!int.TryParse(Path.GetFileName(dir), out pid)) continue;
            try { cmdline = File.ReadAllText(dir + "/cmdline"); } catch { continue; }
            if (cmdline.Contains(text)) yield return pid;
        }
    }

    public void Dispose()
    {
        foreach (Thread thread in threads) thread.Abort();
        foreach (int pid in ProcessesUnder(Root).ToList()) try { Process.GetProcessById(pid).Kill(); } catch { }
        Directory.SetCurrentDirectory(Path.GetTempPath());
        try { Directory.Delete(Root, true); } catch { }
    }

    static string FindRepo()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public static void CopyTree(string from, string to)
    {
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
        foreach (string dir in Directory.GetDirectories(from)) CopyTree(dir, Path.Combine(to, Path.GetFileName(dir)));
    }
}

// Drives the forms as a user would: handlers through reflection, message boxes answered
// from a timer on the UI thread (under Mono a message box is a form in Application.OpenForms).
public static class Ui
{
    const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

    public static object Call(object target, string method, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        try { return type.GetMethod(method, Any).Invoke(target is Type ? null : target, args); }
        catch (TargetInvocationException e) { throw e.InnerException; }
    }

    public static object Click(object form, string handler)
    {
        return Call(form, handler, null, EventArgs.Empty);
    }

    public static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, Any).GetValue(target);
    }

    // Runs the action; each message box is answered and its text kept, each other form
    // that opens is handed once to onForm.
    public static List<string> Answering(DialogResult answer, Action action, Action<Form> onForm = null)
    {
        var texts = new List<string>();
        var seen = new HashSet<Form>();
        var timer = new System.Windows.Forms.Timer();
        timer.Interval = 50;
        timer.Tick += (s, e) =>
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || !seen.Add(form)) continue;
                if (form.GetType().Name == "MessageBoxForm")
                {
                    texts.Add(Get<string>(form, "msgbox_text"));
                    form.DialogResult = answer;
                }
                else if (onForm != null)
                {
                    Form shown = form; // acted on after this tick, so that a message box it opens gets answered
                    form.BeginInvoke((Action)(() =>
                    {
                        try { onForm(shown); }
                        catch (Exception ex) { texts.Add(ex.ToString()); shown.Close(); }
                    }));
                }
            }
        };
        timer.Start();
        // Application.Exit, from a form or from the profiler's thread, leaves a quit message
        // behind that would end the next message loop at once: it is dropped before and after.
        Application.DoEvents();
        try { action(); }
        finally
        {
            Application.DoEvents();
            timer.Dispose();
        }
        return texts;
    }
}
