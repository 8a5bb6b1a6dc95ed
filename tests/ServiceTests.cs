using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;
using System.Timers;
using Xunit;

public class ServiceTests
{
    private static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>
    /// Members are found by name at run time, so renaming one in the service makes GetMethod or
    /// GetField return null and the test fail there.
    /// </summary>
    private static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
    }

    private static object Field(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
    }

    private static void AssertLoggedLast(string text)
    {
        // Only the end of the log is checked; whatever comes before the text on its line is left
        // open.
        Assert.EndsWith(" " + text + Environment.NewLine, File.ReadAllText(Path.Combine(Folder, "BackupService.log")));
    }

    private static string BackupName()
    {
        // The name carries today's date as yyyyMMdd, taken when this is called.
        return "-1070132629_" + DateTime.Now.ToString("yyyyMMdd") + ".bak";
    }

    [Fact]
    public void StartsLogsPollsAndStops()
    {
        PollingService service = new PollingService();
        Timer timer = (Timer)Field(service, "pollTimer");
        Assert.Equal("-1070132622", service.ServiceName);
        Call(service, "OnStart", new object[] { new string[0] });
        AssertLoggedLast("-1070132642");
        Assert.True(timer.Enabled);
        Assert.Equal(10000.0, timer.Interval);
        Call(service, "OnStop");
        AssertLoggedLast("-1070132999");
        Assert.False(timer.Enabled);
        // A start after a stop in one process polls once a tick.
        Call(service, "OnStart", new object[] { new string[0] });
        // The timer's private handler list must hold exactly one entry, so OnStart must not add a
        // second handler on a restart.
        Assert.Single(((Delegate)typeof(Timer).GetField("onIntervalElapsed", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(timer)).GetInvocationList());
        Call(service, "OnStop");
    }

    [Fact]
    public void TickAtScheduledTimeBacksUpAndCopies()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "backups"));
        Directory.CreateDirectory(Path.Combine(Folder, "backups-copy"));
        PollingService service = new PollingService();
        // The handler is called directly with null sender and arguments, so it must not use them.
        Call(service, "OnPollTimerElapsed", null, null);
        Assert.StartsWith("Backup of database -1070132629 ", File.ReadAllText(Path.Combine(Folder, "backups", BackupName())));
        Assert.True(File.Exists(Path.Combine(Folder, "backups-copy", BackupName())));
        AssertLoggedLast("Backup written to " + Path.Combine(Folder, "backups", BackupName()) + " and copied into " + Path.Combine(Folder, "backups-copy"));
        Assert.Equal(0, Field(service, "failureCount"));
    }

    [Fact]
    public void FailedBackupIsLoggedCountedAndDoneAtALaterTick()
    {
        // With the backups folder gone, writing the backup fails, giving the failed tick.
        if (Directory.Exists(Path.Combine(Folder, "backups")))
        {
            Directory.Delete(Path.Combine(Folder, "backups"), true);
        }
        Directory.CreateDirectory(Path.Combine(Folder, "backups-copy"));
        PollingService service = new PollingService();
        Call(service, "OnPollTimerElapsed", null, null);
        Assert.Equal(1, Field(service, "failureCount"));
        AssertLoggedLast("Backup failed, tried again at the next poll: " + Field(service, "lastError"));
        Directory.CreateDirectory(Path.Combine(Folder, "backups"));
        Call(service, "OnPollTimerElapsed", null, null);
        Assert.True(File.Exists(Path.Combine(Folder, "backups", BackupName())));
        // A later success leaves failureCount where it was; it is not reset to 0.
        Assert.Equal(1, Field(service, "failureCount"));
    }

    [Fact]
    public void InstallerRunsAsLocalSystemStartingAutomatically()
    {
        ProjectInstaller installer = new ProjectInstaller();
        Assert.Equal(ServiceAccount.LocalSystem, ((ServiceProcessInstaller)installer.Installers[0]).Account);
        ServiceInstaller service = (ServiceInstaller)installer.Installers[1];
        Assert.Equal(ServiceStartMode.Automatic, service.StartType);
        Assert.Equal("-1070132622", service.ServiceName);
        Assert.Equal("-1070132622", service.DisplayName);
    }
}
