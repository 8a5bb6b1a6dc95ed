public sealed partial class ProjectInstaller
{
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
	}
}
