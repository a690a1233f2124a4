namespace PolClient {
	public abstract partial class ShoppingBasket
	{
		private void InitializeComponent()
		{
			this.ddArticle.SelectedIndexChanged += new System.EventHandler(this.OnArticleChanged);
			this.ButAdd.Click += new System.EventHandler(this.OnAdd);
			this.dgShopping.DeleteCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.OnDelete);
		}
	}
}
