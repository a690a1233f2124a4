namespace PolClient {
	public abstract partial class PolCommit
	{
		private void InitializeComponent()
		{
			this.ButCommit.Click += new System.EventHandler(this.OnCommit);
			this.ButRollback.Click += new System.EventHandler(this.OnRollback);
		}
	}
}
