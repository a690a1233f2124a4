/*
 * Checks both naming clients against the same service. A key range set for an assembly and class
 * can be read back and is listed as the single candidate's keyRange; RemoveKeyRange returns true
 * once and false when nothing is left.
 */
using PageBoxGrid;
using Xunit;

// The naming-service clients against the running stand-in.
public class NamingTests
{
	const string Url="http://127.0.0.1/ActiveNaming.asmx";

	[Fact]
	public void ActiveProxyKeepsKeyRanges()
	{
		ActiveProxy proxy=new ActiveProxy(Url);
		proxy.Discover();
		// Each test uses its own class name, so the two do not see each other's entry.
		proxy.SetKeyRange("Test.dll", "Proxy", "range 1");
		Assert.Equal("range 1", proxy.GetKeyRange("Test.dll", "Proxy"));
		Candidate[] c=proxy.GetCandidate("repository", "Test.dll", "Proxy");
		Assert.Single(c);
		Assert.Equal("127.0.0.1/Deploy.asmx", c[0].url);
		Assert.Equal("range 1", c[0].keyRange);
		Assert.True(proxy.RemoveKeyRange("Test.dll", "Proxy"));
		Assert.Null(proxy.GetKeyRange("Test.dll", "Proxy"));
		Assert.False(proxy.RemoveKeyRange("Test.dll", "Proxy"));
	}

	[Fact]
	public void ActiveNamingKeepsKeyRanges()
	{
		PolClient.ActiveNaming naming=new PolClient.ActiveNaming(Url);
		naming.Discover();
		naming.SetKeyRange("Test.dll", "Naming", "range 2");
		Assert.Equal("range 2", naming.GetKeyRange("Test.dll", "Naming"));
		PolClient.Candidate[] c=naming.GetCandidate("repository", "Test.dll", "Naming");
		Assert.Equal("range 2", c[0].keyRange);
		Assert.True(naming.RemoveKeyRange("Test.dll", "Naming"));
		// After removal the candidate list is empty.
		Assert.Empty(naming.GetCandidate("repository", "Test.dll", "Naming"));
	}
}
