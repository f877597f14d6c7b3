/*
 * Tests of the Setup form, which writes IpimpProfilerSettings.xml and shows its GLOBAL_VARIABLES
 * in a grid. Each test creates the form through the host, changes the grid or presses a button,
 * and compares the grid rows with the file, both as name=value strings. The last two tests also
 * check that the profiler is started when the form closes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Xunit;

public class SetupTests
{
    /// <summary>
    /// Loads the file again on each call, so it reflects what is on disk now, not the grid.
    /// </summary>
    static XElement Globals(Host host)
    {
        return XDocument.Load(host.Data + "/IpimpProfilerSettings.xml").Root.Element("GLOBAL_VARIABLES");
    }

    static DataGridView Grid(IpimpProfilerSetup.Setup setup)
    {
        return Ui.Get<DataGridView>(setup, "dataGridView1");
    }

    /// <summary>
    /// Skips the grid's empty new row and formats each row as name=value, the same format as the
    /// XML overload below, so the two can be compared directly.
    /// </summary>
    static string[] Rows(IpimpProfilerSetup.Setup setup)
    {
        return Grid(setup).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => r.Cells[0].Value + "=" + r.Cells[1].Value).ToArray();
    }

    static string[] Rows(XElement globals)
    {
        return globals.Elements().Select(e => e.Name + "=" + e.Value).ToArray();
    }

    [Fact]
    public void FirstStartWritesTheSettingsWithIpAndFreePortsAndShowsThem()
    {
        using (var host = new Host())
        {
            // netstat as cmd.exe runs it: these ports are taken.
            string netstat = host.Write(host.Root + "/bin/netstat", "#!/bin/sh\necho 'tcp 0 0 192.168.7.9:5554 10.1.1.1:8080 ESTABLISHED'\necho 'tcp 0 0 127.0.0.1:5555 127.0.0.1:40000 ESTABLISHED'\n");
            Process.Start("chmod", "+x " + netstat).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", host.Root + "/bin:" + Environment.GetEnvironmentVariable("PATH"));
            var setup = host.Settings();

            XElement globals = Globals(host);
            Assert.Equal("192.168.7.9", (string)globals.Element("IP"));
            Assert.Equal("5556", (string)globals.Element("PORT"));
            Assert.Equal("8081", (string)globals.Element("HTTPPORT"));
            Assert.Equal("1234", (string)globals.Element("AUDIOPORT"));
            Assert.Equal("None", (string)globals.Element("WANIP"));
            Assert.Equal(host.ProgramData + "\\IpimpProfiler\\IpimpProfilerStartAction.xml", (string)globals.Parent.Element("LOCATIONS").Element("IPIMP_ACTION_FILE"));
            Assert.Equal(Rows(globals), Rows(setup));

            // With no valid TV Server folder, the form must report that the iPiMP folder was not
            // found.
            Host.RegisterTvServer(host.Root + "/missing");
            var texts = Ui.Answering(DialogResult.OK, () => host.Settings());
            Assert.Contains(texts, text => text.StartsWith("Ipimp Installation Folder has not been found"));
        }
    }

    /// <summary>
    /// The first value is changed, the second row removed, and a row whose name has a space is
    /// added. The saved file must hold the changed first row and the rest from the third on,
    /// without the bad row.
    /// </summary>
    [Fact]
    public void SaveWritesTheGridRowsSkippingABadOne()
    {
        using (var host = new Host())
        {
            var setup = host.Settings();
            var grid = Grid(setup);
            string[] rows = Rows(setup);
            grid[1, 0].Value = "changed";
            grid.Rows.RemoveAt(1);
            grid.Rows.Insert(grid.Rows.Count - 1, "bad name", "x");
            var texts = Ui.Answering(DialogResult.OK, () => Ui.Click(setup, "buttonSave_Click"));
            Assert.Equal(new[] { "Data have been saved" }, texts);
            Assert.Equal(new[] { rows[0].Split('=')[0] + "=changed" }.Concat(rows.Skip(2)), Rows(Globals(host)));
        }
    }

    /// <summary>
    /// Deleting the row of the current cell removes exactly that row.
    /// </summary>
    [Fact]
    public void DeleteRemovesTheSelectedRow()
    {
        using (var host = new Host())
        {
            var setup = host.Settings();
            var grid = Grid(setup);
            string[] rows = Rows(setup);
            grid.CurrentCell = grid[0, 2];
            Ui.Click(setup, "buttonDelete_Click");
            Assert.Equal(rows.Take(2).Concat(rows.Skip(3)), Rows(setup));

            // With the new row current, the count must still be one less than at the start, so the
            // second click removed nothing.
            grid.CurrentCell = grid[0, grid.Rows.Count - 1];
            Ui.Click(setup, "buttonDelete_Click");
            Assert.Equal(rows.Length - 1, Rows(setup).Length);
        }
    }

    /// <summary>
    /// Reload must discard the unsaved change and the removed row, showing the file's rows again.
    /// </summary>
    [Fact]
    public void ReloadShowsTheFileAgain()
    {
        using (var host = new Host())
        {
            var setup = host.Settings();
            string[] rows = Rows(setup);
            Grid(setup)[1, 0].Value = "changed";
            Grid(setup).Rows.RemoveAt(1);
            Ui.Click(setup, "buttonReload_Click");
            Assert.Equal(rows, Rows(setup));
        }
    }

    /// <summary>
    /// Places the profiler program in the Utilities folder, where the tests expect Setup to start
    /// it.
    /// </summary>
    static void InstallProfiler(Host host)
    {
        Directory.CreateDirectory(host.Ipimp + "/Utilities/IpimpProfiler");
        File.Copy(host.Release + "/IpimpProfiler.exe", host.Ipimp + "/Utilities/IpimpProfiler/IpimpProfiler.exe");
    }

    [Fact]
    public void CancelStartsTheProfiler()
    {
        using (var host = new Host())
        {
            InstallProfiler(host);
            var setup = host.Settings();
            host.WaitLog(() => Ui.Answering(DialogResult.OK, () => Application.Run(setup), shown => Ui.Click(shown, "buttonCancel_Click")), "Successfully started");
        }
    }

    /// <summary>
    /// A profiler process is already running. Exit must show one text and save the changed first
    /// value. It must also stop the old process within 5 seconds and start the profiler again.
    /// </summary>
    [Fact]
    public void ExitSavesStopsTheRunningProfilerAndStartsIt()
    {
        using (var host = new Host())
        {
            InstallProfiler(host);
            Process old = host.StartNative("IpimpProfiler");
            var setup = host.Settings();
            Grid(setup)[1, 0].Value = "changed";
            host.WaitLog(() => Assert.Single(Ui.Answering(DialogResult.OK, () => Application.Run(setup), shown => Ui.Click(shown, "buttonExit_Click"))), "Successfully started");
            Assert.True(old.WaitForExit(5000));
            Assert.Equal("changed", Globals(host).Elements().First().Value);
        }
    }
}
