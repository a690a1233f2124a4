namespace PolClient {
	public abstract partial class PolLogin
	{
		private void InitializeComponent()
		{
			this.ButLogin.Click += new System.EventHandler(this.OnLogin);
		}
	}
}
