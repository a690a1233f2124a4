/*
 * Tests that PolarisKey reads a SOAP-serialized PolarisKR, builds the service url and refuses
 * other types. It also tests that SmartProxy gets key ranges from the naming service of the server
 * that took the request, and that WsKey equality holds.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using System.Web;
using PolClient;
using Xunit;

public class PolClientTests
{
	/// <summary>
	/// The same ASCII SOAP text Register passes to SetKeyRange.
	/// </summary>
	static string Soap(object o)
	{
		MemoryStream m=new MemoryStream();
		new SoapFormatter().Serialize(m, o);
		return Encoding.ASCII.GetString(m.ToArray());
	}

	[Fact]
	public void PolarisKeyReadsTheKeyRangeAndComputesTheServiceUrl()
	{
		PolCommon.PolarisKR kr=new PolCommon.PolarisKR();
		kr.userLow=10;
		kr.userHigh=20;
		kr.location="Paris";
		PolarisKey key=new PolarisKey(Soap(kr), "host:8080/pb/Deploy.asmx", "Polaris.dll", "ShoppingOrder");
		Assert.Equal(10, key.userLow);
		Assert.Equal(20, key.userHigh);
		Assert.Equal("Paris", key.location);
		Assert.Equal("http://host:8080/pb/Polaris/ShoppingOrder.asmx", key.url);
	}

	/// <summary>
	/// Serializable but defined in the test assembly, so PolarisKey must throw
	/// SerializationException on it.
	/// </summary>
	[Serializable]
	public class ForeignKR
	{
		public int userLow;
	}

	[Fact]
	public void PolarisKeyRefusesATypeFromAnotherAssembly()
	{
		Assert.Throws<SerializationException>(() => new PolarisKey(Soap(new ForeignKR()), "host/Deploy.asmx", "Polaris.dll", "ShoppingOrder"));
	}

	// A request for the page that came in on this server's port with the given Host header.
	class PageRequest : System.Web.Hosting.SimpleWorkerRequest
	{
		string host;
		int port;
		public PageRequest(string host, int port) : base("/PolClient", Path.GetTempPath(), "WebForm1.aspx", "", TextWriter.Null) { this.host=host; this.port=port; }
		/// <summary>
		/// Only the Host header is answered; every other known header is null.
		/// </summary>
		public override string GetKnownRequestHeader(int index) { return index==HeaderHost ? host : null; }
		public override string GetLocalAddress() { return "127.0.0.1"; }
		public override int GetLocalPort() { return port; }
	}

	static HttpRequest Request(string host, int port)
	{
		return new HttpContext(new PageRequest(host, port)).Request;
	}

	// start.sh registers Polaris.dll/ShoppingOrder for users 0 to 500 in Paris with the running naming service.
	[Fact]
	public void SmartProxyAsksThisServersNamingServiceForTheKeyRange()
	{
		// The Host header names a host that does not resolve, yet the test expects the local
		// address in the url, so the lookup goes by the request's local address and port.
		SmartProxy proxy=new SmartProxy("repository", "Polaris.dll", "ShoppingOrder", Request("elsewhere.invalid", 80));
		Assert.Equal("http://127.0.0.1/Polaris/ShoppingOrder.asmx", proxy.GetUrl(0, "Paris"));
		// The range is inclusive: 500 is served, 501 and another location are not.
		Assert.NotNull(proxy.GetUrl(500, "Paris"));
		Assert.Null(proxy.GetUrl(501, "Paris"));
		Assert.Null(proxy.GetUrl(100, "London"));
		// With port 9 the naming call fails, and the constructor throws an Exception wrapping a
		// WebException.
		Exception e=Assert.Throws<Exception>(() => new SmartProxy("repository", "Down.dll", "ShoppingOrder", Request("127.0.0.1", 9)));
		Assert.IsType<WebException>(e.InnerException);
	}

	[Fact]
	public void WsKeysAreEqualOnAllThreeNames()
	{
		WsKey k=new WsKey("repo", "Polaris.dll", "ShoppingOrder");
		Assert.Equal(k, new WsKey("repo", "Polaris.dll", "ShoppingOrder"));
		Assert.Equal(k.GetHashCode(), new WsKey("repo", "Polaris.dll", "ShoppingOrder").GetHashCode());
		Assert.NotEqual(k, new WsKey("repo", "Polaris.dll", "Other"));
		Assert.NotEqual(k, new WsKey("other", "Polaris.dll", "ShoppingOrder"));
		Assert.False(k.Equals("repo"));
	}
}
