using System;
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
		// Each call to OnStart adds the handler again, so a start after a stop in the same process
		// would run it twice per tick.
		this.pollTimer.Elapsed += new ElapsedEventHandler(this.OnPollTimerElapsed);
		// Interval is in milliseconds: 10000.0 is one poll every ten seconds.
		this.pollTimer.Interval = 10000.0;
		this.pollTimer.Enabled = true;
	}

	protected override void OnStop()
	{
		this.WriteLog(StringTable.Get(-1070132999));
		// All three timers are disabled on stop, but the handler stays attached.
		this.tertiaryTimer.Enabled = false;
		this.secondaryTimer.Enabled = false;
		this.pollTimer.Enabled = false;
	}

	protected override void Dispose(bool disposing)
	{
		bool flag = disposing && this.components != null;
		if (flag)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
}
