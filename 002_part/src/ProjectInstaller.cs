/*
 * Registers the service with Windows when an installer tool such as InstallUtil picks up this
 * class. It adds a process installer that runs the service as LocalSystem and a service installer
 * that starts it automatically, using one name for both the service name and the display name.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

[RunInstaller(true)]
public sealed partial class ProjectInstaller : Installer
{
	private IContainer components = null;

	public ProjectInstaller()
	{
		this.InitializeComponent();
		ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller();
		ServiceInstaller serviceInstaller = new ServiceInstaller();
		serviceProcessInstaller.Account = ServiceAccount.LocalSystem;
		serviceInstaller.DisplayName = StringTable.Get(-1070132622);
		serviceInstaller.StartType = ServiceStartMode.Automatic;
		serviceInstaller.ServiceName = StringTable.Get(-1070132622);
		base.Installers.Add(serviceProcessInstaller);
		base.Installers.Add(serviceInstaller);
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
