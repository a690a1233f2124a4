namespace PolClient
{
	public partial class WebForm1
	{
		private void InitializeComponent()
		{
		}
	}
}
