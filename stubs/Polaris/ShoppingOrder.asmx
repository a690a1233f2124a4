<%@ WebService Language="C#" Class="ShoppingOrder" %>
// Stand-in for the Polaris order service that PolClient.ShoppingOrder calls.
// CheckAccount accepts the accounts listed in Web.config; Order appends its rows to the orders file named there.
using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;

public class OrderRow {
	public string article;
	public int price;
	public int qty;
}

[WebService(Namespace="Polaris")]
public class ShoppingOrder : WebService
{
	[WebMethod]
	public bool CheckAccount(string accountID) {
		return Array.IndexOf(ConfigurationManager.AppSettings["Accounts"].Split(','), accountID)!=-1;
	}

	[WebMethod]
	public bool Order(string accountID, [XmlArrayItem("OrderRow", IsNullable=true)] OrderRow[] lines) {
		string file=Path.Combine(HttpRuntime.AppDomainAppPath, ConfigurationManager.AppSettings["OrdersFile"]);
		lock(typeof(ShoppingOrder)) {
			using(StreamWriter sw=File.AppendText(file)) {
				foreach(OrderRow row in lines)
					sw.WriteLine(accountID+";"+row.article+";"+row.qty+";"+row.price);
			}
		}
		return true;
	}
}
