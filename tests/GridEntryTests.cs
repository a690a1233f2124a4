/*
 * Checks grid numbering per UDP address and port, 0 then 1. A grid that also has a mail address
 * gets 0, and getGrid returns an entry's grid, or null for an entry no grid created.
 */
using PageBoxGrid;
using Xunit;

public class GridEntryTests
{
	[Fact]
	public void GridsOnOneAddressAreNumberedInTurn()
	{
		Grid first=new Grid("127.0.0.1", 9300, null, null, null);
		Grid second=new Grid("127.0.0.1", 9300, null, null, null);
		Grid mail=new Grid("127.0.0.1", 9300, "grid@localhost", null, null);
		Assert.Equal(0, first.ge.gridNb);
		Assert.Equal(1, second.ge.gridNb);
		Assert.Equal(0, mail.ge.gridNb);
		Assert.Same(second, GridEntry.getGrid(second.ge));
		Assert.Same(mail, GridEntry.getGrid(mail.ge));
		Assert.Null(GridEntry.getGrid(new GridEntry("127.0.0.1", 9301, null, 0, null, null)));
	}
}
