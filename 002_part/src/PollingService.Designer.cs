public sealed partial class PollingService
{
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		this.ServiceName = StringTable.Get(-1070132622);
	}
}
