/*
 * Code-behind for a web form. Page_Init calls the designer's InitializeComponent during page init,
 * as its comment requires.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Remoting;
using System.Web.Services;
using System.Web;
using System.Xml.Serialization;
using System.Security;
using System.Security.Principal;
using System.Security.Cryptography;

namespace PolClient
{
	public partial class WebForm1 : System.Web.UI.Page
	{
	    /// <summary>
	    /// Empty, so a page request does no work at load time.
	    /// </summary>
	    private void Page_Load(object sender, System.EventArgs e)
	    {
	       
	    }

		private void Page_Init(object sender, EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
		}
	}
}
