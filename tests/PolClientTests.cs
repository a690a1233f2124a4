using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Text;
using PolClient;
using Xunit;

public class PolClientTests
{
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
