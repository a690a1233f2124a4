/*
 * Browser-like tests of the shopping page. Each request carries the session cookies, and each post
 * sends back the page's hidden fields and the selected article. Assertions read span texts and
 * basket rows out of the returned HTML with regular expressions.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

// Drives WebForm1.aspx on the running site as a browser does, one session a test.
public class SiteTests
{
	const string Page="http://127.0.0.1/PolClient/WebForm1.aspx";
	/// <summary>
	/// xUnit creates a new instance for each test, so every test starts with empty cookies and a
	/// fresh session.
	/// </summary>
	CookieContainer cookies=new CookieContainer();
	string html;

	public SiteTests()
	{
		// The first GET supplies the hidden fields the posts send back.
		html=Send(null);
	}

	/// <summary>
	/// A GET when body is null, otherwise a url-encoded POST; both use the shared cookies.
	/// </summary>
	string Send(string body)
	{
		HttpWebRequest req=(HttpWebRequest) WebRequest.Create(Page);
		req.CookieContainer=cookies;
		if(body!=null) {
			req.Method="POST";
			req.ContentType="application/x-www-form-urlencoded";
			byte[] b=Encoding.ASCII.GetBytes(body);
			req.GetRequestStream().Write(b, 0, b.Length);
		}
		using(StreamReader sr=new StreamReader(req.GetResponse().GetResponseStream()))
			return sr.ReadToEnd();
	}

	// Posts the form back with its hidden fields, the selected article and the given fields.
	void Post(params string[] fields)
	{
		NameValueCollection form=new NameValueCollection();
		foreach(Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
			form[m.Groups[1].Value]=m.Groups[2].Value;
		// Resends the currently selected article so the dropdown keeps its choice; later fields
		// override it.
		form["ShoppingBasket1$ddArticle"]=Regex.Match(html, "<option selected=\"selected\" value=\"([^\"]*)\"").Groups[1].Value;
		// fields are name and value pairs, so an odd count throws on the last name.
		for(int i=0; i<fields.Length; i+=2)
			form[fields[i]]=fields[i+1];
		StringBuilder body=new StringBuilder();
		foreach(string key in form.Keys)
			body.Append(HttpUtility.UrlEncode(key)+"="+HttpUtility.UrlEncode(form[key])+"&");
		html=Send(body.ToString());
	}

	string Text(string id)
	{
		// An id that is not found yields an empty string.
		return Regex.Match(html, "<span id=\""+id+"\"[^>]*>([^<]*)</span>").Groups[1].Value;
	}

	// The basket's rows in the order shown.
	ArrayList Rows()
	{
		ArrayList rows=new ArrayList();
		// Only rows whose third cell starts with $ count, so a row reads like "Article 2 x1 $2".
		foreach(Match m in Regex.Matches(html, "<td>([^<]*)</td><td>([^<]*)</td><td>(\\$[^<]*)</td>"))
			rows.Add(m.Groups[1].Value+" x"+m.Groups[2].Value+" "+m.Groups[3].Value);
		return rows;
	}

	string SortedRows()
	{
		ArrayList rows=Rows();
		rows.Sort();
		return String.Join(";", (string[]) rows.ToArray(typeof(string)));
	}

	void Login(string user)
	{
		Post("PolLogin1$User", user, "PolLogin1$Password", "secret", "PolLogin1$ButLogin", "Login");
	}

	void Add(string article, string qty)
	{
		// Posting with __EVENTTARGET set to the dropdown raises its change postback, which updates
		// the price before the add.
		Post("__EVENTTARGET", "ShoppingBasket1$ddArticle", "ShoppingBasket1$ddArticle", article);
		Post("ShoppingBasket1$TxtQty", qty, "ShoppingBasket1$ButAdd", "Add");
	}

	[Fact]
	public void LoginAsksForBothFields()
	{
		Post("PolLogin1$User", "user100", "PolLogin1$ButLogin", "Login");
		Assert.Equal("Enter your user name and password", Text("PolLogin1_labStatus"));
		Login("user100");
		Assert.Equal("", Text("PolLogin1_labStatus"));
	}

	[Fact]
	public void BasketAddsSumsAndDeletesRows()
	{
		Assert.Equal("$1", Text("ShoppingBasket1_price"));
		Post("__EVENTTARGET", "ShoppingBasket1$ddArticle", "ShoppingBasket1$ddArticle", "Article 4");
		Assert.Equal("$4", Text("ShoppingBasket1_price"));
		Add("Article 4", "2");
		Add("Article 2", "1");
		Add("Article 4", "3");
		// Two adds of Article 4 merge into one row: 2+3 gives x5 at $4 each, $20.
		Assert.Equal("Article 2 x1 $2;Article 4 x5 $20", SortedRows());
		Post("ShoppingBasket1$TxtQty", "many", "ShoppingBasket1$ButAdd", "Add");
		Assert.Equal("Set the quantity", Text("ShoppingBasket1_labStatus"));
		// The delete target comes from the row's position: index 0 gives dgShopping$ctl01$ctl00.
		Post("__EVENTTARGET", "ShoppingBasket1$dgShopping$ctl0"+(Rows().IndexOf("Article 4 x5 $20")+1)+"$ctl00");
		Assert.Equal("Article 2 x1 $2", SortedRows());
	}

	[Fact]
	public void CommitPlacesTheOrder()
	{
		string orders=Environment.GetEnvironmentVariable("POLCLIENT_ORDERS");
		int before=File.Exists(orders) ? File.ReadAllLines(orders).Length : 0;
		Login("user200");
		Add("Article 3", "2");
		Add("Article 5", "1");
		Post("PolCommit1$ButCommit", "Commit");
		Assert.Equal("Transaction committed", Text("PolCommit1_labStatus"));
		Assert.Empty(Rows());
		string[] lines=File.ReadAllLines(orders);
		Assert.Equal(before+2, lines.Length);
		ArrayList placed=new ArrayList(lines).GetRange(before, 2);
		// Each line reads user;article;quantity;unit price, so two of Article 3 ends in 3, not 6.
		Assert.True(placed.Contains("user200;Article 3;2;3"));
		Assert.True(placed.Contains("user200;Article 5;1;5"));
	}

	/// <summary>
	/// Each case fails with its own status, and the basket is emptied all the same.
	/// </summary>
	[Theory]
	[InlineData(null, "Authenticate before committing your command")]
	[InlineData("user300", "ShoppingOrder.CheckAccount failed")]
	[InlineData("user900", "No ShoppingOrder instance available")]
	public void CommitFailsWithTheReason(string user, string status)
	{
		if(user!=null)
			Login(user);
		Add("Article 1", "1");
		Post("PolCommit1$ButCommit", "Commit");
		Assert.Equal(status, Text("PolCommit1_labStatus"));
		Assert.Empty(Rows());
	}

	[Fact]
	public void RollbackEmptiesTheBasket()
	{
		Login("user100");
		Add("Article 2", "4");
		Post("PolCommit1$ButRollback", "Rollback");
		Assert.Equal("Transaction rollbacked", Text("PolCommit1_labStatus"));
		Assert.Empty(Rows());
	}
}
