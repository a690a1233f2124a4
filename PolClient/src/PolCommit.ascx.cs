/*
 * User control with Commit and Rollback buttons that hands a session's work to
 * TransactionCoordinator and shows the outcome. After a button press, the status text is saved in
 * Heap under the control's ID and the session ID, and the browser is redirected to the same path.
 * The next Page_Load reads that text, removes it so it shows only once, and displays it. The CSS
 * classes from Css and StatusCss are applied only on a first, non-postback load.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using PageBoxGrid;

namespace PolClient {
    public abstract partial class PolCommit : System.Web.UI.UserControl
    {
        protected System.Web.UI.WebControls.Button ButCommit;
        protected System.Web.UI.WebControls.Panel CommitPanel;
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
        protected System.Web.UI.WebControls.Button ButRollback;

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
                if (css != null) CommitPanel.CssClass = css;
                if (statusCss != null) labStatus.CssClass = statusCss;
            }

            // Runs on every load, postback or not, so the message left by OnCommit or OnRollback
            // appears on the page that follows the redirect.
            string str = (string)Heap.Get(ID, Session.SessionID);
            if (str != null) {
                Heap.Remove(ID, Session.SessionID);
                labStatus.Text = str;
            }
        }

        private void Page_Init(object sender, System.EventArgs e)
        {
            InitializeComponent();
        }

        private void OnCommit(object sender, System.EventArgs e)
        {
			Hashtable table = new Hashtable();
			// On failure the coordinator may fill table, and only one entry is shown: whichever
			// the Hashtable enumerator yields first, since its order is not defined. An Exception
			// is shown as "[Source] Message"; a value that is neither Exception nor string leaves
			// the label text as it was.
			if (TransactionCoordinator.Commit(ID, Session.SessionID, null, ref table, Request)) {
 				labStatus.Text = "Transaction committed";
			} else {
				if (table.Count > 0) {
					System.Collections.IDictionaryEnumerator enu = table.GetEnumerator();
					enu.MoveNext();
					if (enu.Value is Exception) {
						labStatus.Text = "[" + ((Exception)enu.Value).Source + "] " + ((Exception)enu.Value).Message;
					} else if (enu.Value is string) {
						labStatus.Text = (string)enu.Value;
					}
				} else labStatus.Text = "Transaction failed";
			}
			Heap.Put(ID, Session.SessionID, labStatus.Text);
			// Redirecting to the bare path turns the postback into a plain GET, so refreshing the
			// browser does not post the button press again.
			Response.Redirect(Request.Url.AbsolutePath);
		}

        private void OnRollback(object sender, System.EventArgs e)
		{
			Hashtable table = new Hashtable();
			// When this fails with an empty table, no fallback text is set, so the label keeps its
			// previous text when it is stored.
			if (TransactionCoordinator.Rollback(ID, Session.SessionID, null, ref table, Request)) {
 				labStatus.Text = "Transaction rollbacked";
			} else {
				if (table.Count > 0) {
					System.Collections.IDictionaryEnumerator enu = table.GetEnumerator();
					enu.MoveNext();
					if (enu.Value is Exception) {
						labStatus.Text = "[" + ((Exception)enu.Value).Source + "] " + ((Exception)enu.Value).Message;
					} else if (enu.Value is string) {
						labStatus.Text = (string)enu.Value;
					}
				}
			}
			Heap.Put(ID, Session.SessionID, labStatus.Text);
			Response.Redirect(Request.Url.AbsolutePath);
		}
	}
}
