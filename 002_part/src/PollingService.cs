/*
 * Runs as a Windows service that backs up a SQL Server database once a day and copies the backup
 * file into a second folder. OnStart starts a timer that fires every ten seconds. Each tick clears
 * the daily done flag when the day of the month changes, then does nothing until the time of day
 * reaches the Schedule setting. The backup runs through a DatabaseAccess write command, and a
 * failure leaves the done flag unset, so the next tick tries again.
 */
using System;
using System.Configuration;
using System.Data;
using System.IO;
using System.ServiceProcess;
using System.Timers;

public sealed partial class PollingService : ServiceBase
{
	public static string ServiceTag = string.Empty;

	private string firstPath;

	private string secondPath;

	private int tickCount = 0;

	private bool isRunning = false;

	private bool isCompleted = false;

	private string lastMessage = string.Empty;

	private string lastError = string.Empty;

	private Timer pollTimer = new Timer();

	private Timer secondaryTimer = new Timer();

	private Timer tertiaryTimer = new Timer();

	/// <summary>
	/// Consecutive dates always have different day numbers, so comparing only the day is enough to
	/// see midnight pass.
	/// </summary>
	private int currentDay = DateTime.Now.Day;

	private string scheduleText = string.Empty;

	private int retryCount = 0;

	private int failureCount = 0;

	private string configuredName = StringTable.Get(-1070132629);

	private string statusText = string.Empty;

	private System.ComponentModel.IContainer components = null;

	public PollingService()
	{
		this.InitializeComponent();
		this.LoadSettings();
	}

	protected override void OnStart(string[] args)
	{
		this.WriteLog(StringTable.Get(-1070132642));
		this.tickCount = 0;
		this.pollTimer.Elapsed += new ElapsedEventHandler(this.OnPollTimerElapsed);
		this.pollTimer.Interval = 10000.0;
		this.pollTimer.Enabled = true;
	}

	protected override void OnStop()
	{
		this.WriteLog(StringTable.Get(-1070132999));
		// All three timers are disabled on stop, and the handler is detached, so the next start
		// attaches it once again.
		this.tertiaryTimer.Enabled = false;
		this.secondaryTimer.Enabled = false;
		this.pollTimer.Enabled = false;
		this.pollTimer.Elapsed -= new ElapsedEventHandler(this.OnPollTimerElapsed);
	}

	private void LoadSettings()
	{
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		string database = ConfigurationManager.AppSettings["Database"];
		if (!string.IsNullOrEmpty(database))
		{
			this.configuredName = database;
		}
		// A setting that holds an absolute path is returned as is by Path.Combine, and a relative
		// one is placed under the service's base folder.
		this.firstPath = Path.Combine(folder, ConfigurationManager.AppSettings["FirstPath"]);
		this.secondPath = Path.Combine(folder, ConfigurationManager.AppSettings["SecondPath"]);
		this.scheduleText = ConfigurationManager.AppSettings["Schedule"];
	}

	private void WriteLog(string text)
	{
		string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine;
		File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupService.log"), line);
		this.lastMessage = text;
	}

	private void OnPollTimerElapsed(object sender, ElapsedEventArgs e)
	{
		this.tickCount++;
		DateTime now = DateTime.Now;
		if (now.Day != this.currentDay)
		{
			this.currentDay = now.Day;
			this.isCompleted = false;
		}
		// TimeSpan.Parse throws when Schedule is missing or malformed, and that happens before the
		// try block. With 02:30, every tick before 02:30:00 returns here, and the first tick after
		// that starts the backup.
		if (this.isCompleted || this.isRunning || now.TimeOfDay < TimeSpan.Parse(this.scheduleText))
		{
			return;
		}
		// Elapsed is raised on thread-pool threads, so a backup that lasts longer than ten seconds
		// would see later ticks arrive while it is still running.
		this.isRunning = true;
		// The date stamp gives each day its own file name.
		string fileName = this.configuredName + "_" + now.ToString("yyyyMMdd") + ".bak";
		string backupFile = Path.Combine(this.firstPath, fileName);
		try
		{
			DatabaseAccess database = new DatabaseAccess();
			database.WriteCommand.CommandText = "BACKUP DATABASE @name TO DISK = @path";
			database.WriteCommand.Parameters.Add("@name", SqlDbType.VarChar).Value = this.configuredName;
			database.WriteCommand.Parameters.Add("@path", SqlDbType.VarChar).Value = backupFile;
			database.WriteCommand.ExecuteNonQuery();
			// The copy runs only after the backup statement has returned, and true overwrites a
			// file of the same name already in the second folder.
			File.Copy(backupFile, Path.Combine(this.secondPath, fileName), true);
			this.isCompleted = true;
			this.WriteLog("Backup written to " + backupFile + " and copied into " + this.secondPath);
		}
		catch (Exception exception)
		{
			this.lastError = exception.Message;
			this.failureCount++;
			this.WriteLog("Backup failed, tried again at the next poll: " + exception.Message);
		}
		finally
		{
			// Cleared on success and on failure, so one failed run does not block later ticks.
			this.isRunning = false;
		}
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
}
