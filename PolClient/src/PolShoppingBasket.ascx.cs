/*
 * User control that keeps a shopping basket per session and takes part in a transaction as a
 * PageBoxGrid.Transaction. The basket is a Hashtable from article name to CmdRow, kept in Heap
 * under the control's ID and the session ID. It is removed once empty, so a missing entry means an
 * empty basket. On first load the control subscribes to TransactionCoordinator under SourceID.
 * Prepare then finds a ShoppingOrder instance for the logged-in user through SmartProxy and saves
 * its proxy under ID + "P", and Commit takes that proxy to send the order.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using PageBoxGrid;

namespace PolClient {
	public abstract partial class ShoppingBasket : System.Web.UI.UserControl, PageBoxGrid.Transaction
	{
		protected System.Web.UI.WebControls.Label title;
		
		private string titleCss;
		public string TitleCss {
			get {
				return titleCss;
			}
			set {
				titleCss = value;
			}
		}
		protected System.Web.UI.WebControls.Label article;
		protected System.Web.UI.WebControls.DropDownList ddArticle;
		protected System.Web.UI.WebControls.Button ButAdd;
		protected System.Web.UI.WebControls.Label quantity;
		protected System.Web.UI.WebControls.TextBox TxtQty;
		protected System.Web.UI.WebControls.Label labStatus;

		private string statusCss;
		public string StatusCss {
			get {
				return statusCss;
			}
			set {
				statusCss = value;
			}
		}
		protected System.Web.UI.WebControls.Label copyright;

		private string copyrightCss;
		public string CopyrightCss {
			get {
				return copyrightCss;
			}
			set {
				copyrightCss = value;
			}
		}
		protected System.Web.UI.WebControls.DataGrid dgShopping;

		private string minWidth;
		public string MinWidth {
			get {
				return minWidth;
			}
			set {
				minWidth = value;
			}
		}

		private string maxWidth;
		public string MaxWidth {
			get {
				return maxWidth;
			}
			set {
				maxWidth = value;
			}
		}

		private string dgHeaderCss;
		public string DgHeaderCss {
			get {
				return dgHeaderCss;
			}
			set {
				dgHeaderCss = value;
			}
		}

		private string dgCss;
		public string DatagridCss {
			get {
				return dgCss;
			}
			set {
				dgCss = value;
			}
		}

		private string dgAltCss;
		public string DgAltCss {
			get {
				return dgAltCss;
			}
			set {
				dgAltCss = value;
			}
		}

		protected System.Web.UI.WebControls.Label price;

		private string css;
		public string Css {
			get {
				return css;
			}
			set {
				css = value;
			}
		}

		private string loginID;
		public string LoginID {
			get {
				return loginID;
			}
			set {
				loginID = value;
			}
		}
		private string sourceID;
		public string SourceID {
			get {
				return sourceID;
			}
			set {
				sourceID = value;
			}
		}
		protected System.Web.UI.WebControls.Panel ShoppingPanel;

		/// <summary>
		/// Stored as an int but set and read as text, so assigning a non-numeric Timeout makes
		/// int.Parse throw at that moment.
		/// </summary>
		private int timeout;
		public string Timeout {
			get {
				return timeout.ToString();
			}
			set {
				timeout = int.Parse(value);
			}
		}

		private string repositoryUrl;
		public string RepositoryURL {
			get {
				return repositoryUrl;
			}
			set {
				repositoryUrl = value;
			}
		}

		private string wsArchive;
		public string WSArchive {
			get {
				return wsArchive;
			}
			set {
				wsArchive = value;
			}
		}
		private string wsName;
		public string WSName {
			get {
				return wsName;
			}
			set {
				wsName = value;
			}
		}

		protected System.Web.UI.WebControls.Label LabPrice;
		
		/// <summary>
		/// Compared for equality with each PolarisKey location in SmartProxy.GetUrl; only instances
		/// at a matching location are considered.
		/// </summary>
		private string location;
		public string Location {
			get {
				return location;
			}
			set {
				location = value;
			}
		}


		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack) {
				if (titleCss != null) title.CssClass = titleCss;
				if (statusCss != null) labStatus.CssClass = statusCss;
				if (copyrightCss != null) copyright.CssClass = copyrightCss;
				if (dgHeaderCss != null) dgShopping.HeaderStyle.CssClass = dgHeaderCss;
				if (dgCss != null) dgShopping.ItemStyle.CssClass = dgCss;
				if (dgAltCss != null) dgShopping.AlternatingItemStyle.CssClass = dgAltCss;
				if (css != null) ShoppingPanel.CssClass = css;
			
				ArrayList list = new ArrayList();
				// Fills the list with "Article 1" to "Article 5". OnArticleChanged and OnAdd rely
				// on the number after the space being the price in dollars.
				for (int i=1; i<6; i++) {
					list.Add("Article " + i);
				}
				ddArticle.DataSource = list;
				ddArticle.DataBind();
				ddArticle.SelectedIndex = 0;
				price.Text = "$1";

				// The panel width tracks the basket: MaxWidth when it has rows, MinWidth when it
				// is empty.
				Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
				if (table != null) {
					dgShopping.DataSource = table.Values;
					dgShopping.DataBind();
					if (maxWidth != null) ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(maxWidth));
				} else {
					if (minWidth != null) ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
					dgShopping.DataSource = new ArrayList();
					dgShopping.DataBind();
				}
				// Subscription happens only on the first load of the page, not on postbacks.
				TransactionCoordinator.Subscribe(sourceID, Session.SessionID, ID, this, timeout);
			} else {
				// On postback the grid is rebound only when the basket entry has gone, for example
				// after Commit or Rollback removed it.
				if (Heap.Get(ID, Session.SessionID) == null) {
					if (minWidth != null) ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
					dgShopping.DataSource = new ArrayList();
					dgShopping.DataBind();
				}
			}
		}

	    private void Page_Init(object sender, System.EventArgs e)
		{
			InitializeComponent();
		}

		private void OnArticleChanged(object sender, System.EventArgs e) {
			string s = ddArticle.SelectedItem.Text;
			string[] temp;
			// For "Article 3", Split gives "Article" and "3", and the price text becomes "$3".
			temp = s.Split(' ');
			price.Text = "$" + int.Parse(temp[1]);
			labStatus.Text = "";
		}

		private void OnAdd(object sender, System.EventArgs e) {
			
			Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
			if (table == null) {
				table = new Hashtable();
				if (maxWidth != null) ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(maxWidth));
			}
						
			CmdRow row = null;
			try {
				// Rows are keyed by the article's display text, so adding the same article again
				// raises its quantity instead of adding a row. int.Parse runs before the
				// assignment, so a bad quantity leaves the old quantity intact.
				if (table.Contains(ddArticle.SelectedItem.Text)) {
					row = (CmdRow)table[ddArticle.SelectedItem.Text];
					row.qty = row.qty + int.Parse(TxtQty.Text);
					table[ddArticle.SelectedItem.Text] = row;
				} else {
					// Strips the leading "$" from the price label, e.g. "$3" gives 3.
					string s = price.Text.Substring(1);
					row = new CmdRow(ddArticle.SelectedItem.Text, int.Parse(s), int.Parse(TxtQty.Text));
					table.Add(ddArticle.SelectedItem.Text, row);
				}
			} catch (FormatException) {
				labStatus.Text = "Set the quantity";
				return;
			} catch (OverflowException) {
				labStatus.Text = "Set the quantity";
				return;
			}
			labStatus.Text = "";
			Heap.Put(ID, Session.SessionID, table);
			dgShopping.DataSource = table.Values;
			dgShopping.DataBind();
		}

		private void OnDelete(object source, DataGridCommandEventArgs e)
		{
			int i = e.Item.ItemIndex;
			if (i != -1) {
				string key = (string)dgShopping.DataKeys[i];

				Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
				if (table != null) {
					table.Remove(key);
					// Removing the last row drops the basket from Heap entirely, keeping the rule
					// that an empty basket has no entry.
					if (table.Count == 0) {
						Heap.Remove(ID, Session.SessionID);
						if (minWidth != null) ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
					} else Heap.Put(ID, Session.SessionID, table);
					
					labStatus.Text = "";
					dgShopping.DataSource = table.Values;
					dgShopping.DataBind();
				}
			}
		}

		public bool Prepare(string sourceID, object req, ref object resp, HttpRequest request) {
            Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
            // An empty basket has nothing to order, so Prepare reports success.
            if (table == null) return true;
            string user = (string)Heap.Get(loginID, Session.SessionID);
            if (user == null) {
                Heap.Remove(ID, Session.SessionID);
                resp = "Authenticate before committing your command";
                return false;
            }
            // take the last 3 chars of login
            int userNb = int.Parse(user.Substring(user.Length - 3));
			// Built outside the try, so a failed naming lookup leaves Prepare as an exception
			// rather than through resp.
			SmartProxy proxy = new SmartProxy(repositoryUrl, wsArchive, wsName, request);
            string url = proxy.GetUrl(userNb, location);
            if (url != null) {
                ShoppingOrder wsc = new ShoppingOrder(url);
                    try {
                        wsc.Discover();
                        if (wsc.CheckAccount(user)) {
                            // The checked proxy is saved under ID + "P" so that Commit later sends
                            // the order to this same instance.
                            Heap.Put(ID + "P", Session.SessionID, wsc);
                            return true;
                        } else {
                            resp = "ShoppingOrder.CheckAccount failed";
                        }
                    } catch (Exception e) {
                        resp = e;
                    }
            } else resp = "No " + wsName + " instance available";
            // Each failing path reaches this point: it resets the width and discards the basket
            // before returning false.
            ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
            Heap.Remove(ID, Session.SessionID);
            return false;
		}

		public bool Commit(string sourceID, object req, ref object resp, HttpRequest request) {
			Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
			if (table == null) return true;
			// This entry exists only if Prepare succeeded earlier in the session. It is removed
			// right away so it is used once.
			ShoppingOrder wsc = (ShoppingOrder)Heap.Get(ID + "P", Session.SessionID);
		    if (wsc == null) {
 			    Heap.Remove(ID, Session.SessionID);
				resp = "No proxy found";
				return false;
			}
			Heap.Remove(ID + "P", Session.SessionID);
			string user = (string)Heap.Get(loginID, Session.SessionID);
			if (user == null) {
				Heap.Remove(ID, Session.SessionID);
				resp = "Authenticate before committing you command";
				return false;
			}
			// Lines follow Hashtable enumeration order, not the order articles were added.
			OrderRow[] lines = new OrderRow[table.Count];
			System.Collections.IDictionaryEnumerator enu = table.GetEnumerator();
			int i = 0;
			while (enu.MoveNext()) {
				CmdRow row = (CmdRow)enu.Value;
				lines[i++] = row.GetOrderRow();
			}
			// ret becomes false only when Order throws, and the exception is passed back through
			// resp.
			bool ret = true;
			try {
				wsc.Order(user, lines);
			} catch (Exception e) {
				resp = e;
				ret = false;
			}
			Heap.Remove(ID, Session.SessionID);
			ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
			return ret;
		}

		public bool Rollback(string sourceID, object req, ref object resp, HttpRequest request) {
			Hashtable table = (Hashtable)Heap.Get(ID, Session.SessionID);
			// Rollback simply drops the basket and always reports success.
			if (table == null) return true;
			Heap.Remove(ID, Session.SessionID);
			ShoppingPanel.Width = Unit.Pixel(Convert.ToInt16(minWidth));
			return true;	
		}
	}

    /// <summary>
    /// One basket line: article name, unit price and quantity, with text properties for the grid to
    /// bind to.
    /// </summary>
    public sealed class CmdRow {
        private string article;
        private int price;
        public int qty;

        public CmdRow(string a, int p, int q) {
            article = a;
            price = p;
			qty = q;
        }

        public string Article {
            get {
                return article;
            }
        }

		public string Price {
			get {
				// The line total, e.g. unit price 3 and qty 4 give "$12".
				return "$" + (price * qty);
			}
		}
		
		public string Quantity {
			get {
				return qty.ToString();
			}
		}
		// returns orderRow
        public OrderRow GetOrderRow() {
            // Copies the three values into the wire type that ShoppingOrder.Order sends.
            OrderRow orderRow = new OrderRow();
            orderRow.article = article;
            orderRow.price = price;
            orderRow.qty = qty;
            return orderRow;
        }
	} // end of class CmdRow
}
