using System;
using System.IO;
using activation;
using ServerMangementSys;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// Lays out one folder a disk, as under /sys/block, for the WMI stand-in to answer from.
    /// </summary>
    private static void UseDisks(params string[] serials)
    {
        // A fresh folder each time, so disks from an earlier call never carry over.
        string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        for (int i = 0; i < serials.Length; i++)
        {
            string disk = Path.Combine(folder, "sd" + (char)('a' + i));
            Directory.CreateDirectory(Path.Combine(disk, "device"));
            // A serial of the form "removable X" lays out a removable disk with the serial X.
            File.WriteAllText(Path.Combine(disk, "serial"), serials[i].Replace("removable ", ""));
            File.WriteAllText(Path.Combine(disk, "removable"), serials[i].StartsWith("removable ") ? "1\n" : "0\n");
        }
        // Created after the loop as well, so a call with no serials still gives an empty folder
        // rather than a missing one.
        Directory.CreateDirectory(folder);
        // The variable is process-wide, so it holds for every later test until the next call.
        Environment.SetEnvironmentVariable("WMI_SYS_BLOCK", folder);
    }

    private static MainForm ShowMainForm()
    {
        // The activation key file lies in the working folder.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        // Deleting the key file makes each form start out not activated.
        File.Delete("TestFile.dll");
        MainForm form = new MainForm();
        form.Show();
        return form;
    }

    [Fact]
    public void MainWindowShowsServerUserNumberAndActivation()
    {
        UseDisks("ABCD");
        using (MainForm form = ShowMainForm())
        {
            Assert.Equal("localhost", form.ServerName);
            Assert.Equal("User number: ABCD", form.userNoLabel.Text);
            Assert.Equal("This server is not activated", form.activatedLabel.Text);
            Assert.False(MainForm.Server_activated);
        }
    }

    [Fact]
    public void ActivateWithAWrongKeyRecordsItReversedAndStaysNotActivated()
    {
        UseDisks("ABCD");
        using (MainForm form = ShowMainForm())
        {
            form.keyBox.Text = "wrong-key";
            form.activateButton.PerformClick();
            Assert.Equal("yek-gnorw", File.ReadAllText("TestFile.dll").Trim());
            Assert.False(MainForm.Server_activated);
            Assert.Equal("This server is not activated", form.activatedLabel.Text);
        }
    }

    [Fact]
    public void ConnectsByConfiguredAndGivenNameWithWindowsOrSqlLogin()
    {
        con configured = new con();
        Assert.Equal("localhost", con.serverip);
        Assert.Contains("Integrated Security=true", configured.cn.ConnectionString);
        Assert.Equal(System.Data.ConnectionState.Open, configured.cmd1.Connection.State);
        con given = new con("localhost,1433");
        Assert.Equal("localhost,1433", given.cn.DataSource);
        Assert.Equal(System.Data.ConnectionState.Open, given.cmd1.Connection.State);
        // Server_activated is static and shared by all tests, so it is put back to false in
        // finally.
        MainForm.Server_activated = true;
        try
        {
            con activated = new con("localhost");
            Assert.Contains("User ID=", activated.cn.ConnectionString);
            Assert.Equal(System.Data.ConnectionState.Open, activated.cmd1.Connection.State);
        }
        finally
        {
            MainForm.Server_activated = false;
        }
    }

    [Fact]
    public void WritesOutTheBackupServiceItCarries()
    {
        string written = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Dorberel_BackupSystem.exe");
        File.Delete(written);
        UseDisks("ABCD");
        using (MainForm form = ShowMainForm())
        {
            form.writeServiceButton.PerformClick();
        }
        // The expected bytes come from the service project's own build output, four folders up
        // from the test binaries.
        string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../002_part/src/bin/net48/Dorberel_BackupSystem.exe");
        Assert.Equal(File.ReadAllBytes(built), File.ReadAllBytes(written));
    }

    [Fact]
    public void ActivationCodesFollowTheirSchemes()
    {
        UseDisks("ABCD");
        Assert.Equal("27440894803854654654", new manager().URN);
        Assert.Equal("343009487038546546", new manager_backup().URN);
    }

    [Fact]
    public void SerialIsChosenAmongSeveralDisks()
    {
        // With no disks at all the serial comes back as "Not Matching".
        UseDisks();
        Assert.Equal("Not Matching", new getHDDS().getserial());
        UseDisks("ONLY");
        Assert.Equal("ONLY", new getHDDS().getserial());
        // Two media, one fixed disk: the fixed disk wins.
        UseDisks("removable R1", "F2");
        Assert.Equal("F2", new getHDDS().getserial());
        // Otherwise the first medium in Tag order that is also a fixed disk.
        UseDisks("removable R1", "F2", "F3");
        Assert.Equal("F2", new getHDDS().getserial());
    }

    [Fact]
    public void RefomartDecodesHexGroupsOfLongInputsOnly()
    {
        // A short input is only trimmed; the second case pins the hex branch for long input.
        Assert.Equal("abc", new formater().refomart("  abc  "));
        Assert.Equal("ABCDEFGHOPQR", new formater().refomart("4241444346454847504F5251"));
    }
}
