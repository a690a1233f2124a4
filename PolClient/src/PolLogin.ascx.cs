/*
 * User control that takes a user name and password. When both are filled in, it stores just the
 * user name in Heap under this control's ID and the session ID. ShoppingBasket reads that name
 * back when its LoginID holds this control's ID.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using PageBoxGrid;

namespace PolClient {
	public abstract partial class PolLogin : System.Web.UI.UserControl
	{
		protected System.Web.UI.WebControls.Label lblUser;
		protected System.Web.UI.WebControls.TextBox User;
		protected System.Web.UI.WebControls.Label lblPassword;
		protected System.Web.UI.WebControls.TextBox Password;
		protected System.Web.UI.WebControls.Label labStatus;
		protected System.Web.UI.WebControls.Button ButLogin;

		private string statusCss;
		public string StatusCss {
			get {
				return statusCss;
			}
			set {
				statusCss = value;
			}
		}
		protected System.Web.UI.WebControls.Panel LoginPanel;
		
		private string width;
		public string Width {
			get {
				return width;
			}
			set {
				width = value;
			}
		}

		private string css;
		public string Css {
			get {
				return css;
			}
			set {
				css = value;
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack) {
				if (statusCss != null) labStatus.CssClass = statusCss;
				if (css != null) LoginPanel.CssClass = css;
				// Width is a pixel count given as text, e.g. "300" gives 300 px. Convert.ToInt16
				// throws for text that is not a number or lies outside -32768 to 32767.
				if (width != null) LoginPanel.Width = Unit.Pixel(Convert.ToInt16(width));
			}
		}

		private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		private void OnLogin(object sender, System.EventArgs e)
		{
			// Only emptiness is checked here; the password is neither stored nor compared.
			if (User.Text.Length == 0 || Password.Text.Length == 0) {
				labStatus.Text = "Enter your user name and password";
			} else {
				labStatus.Text = "";
				Heap.Put(ID, Session.SessionID, User.Text);
			}
		}
	}
}
