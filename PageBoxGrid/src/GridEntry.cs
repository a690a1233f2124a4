/*
 * Builds addressing records for grids and numbers the grids that share the same UDP endpoint and
 * mail address. A key made by GenKey groups them. getGridEntry hands out the numbers 0, 1, 2 for
 * each key and stores each Grid at that index, so getGrid can map an entry back to its Grid. Both
 * static methods lock on the type to guard the two shared tables.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Net;
using System.Net.Sockets;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

namespace PageBoxGrid
{
	[Serializable]
	public class GridEntry
	{
		public string UDPAddress;
		public IPAddress addr;
		public int UDPPort;
		public string mailAddress;
		public int gridNb;
		public string activeNamingUrl;
		public string parm;
		static private Hashtable grids = new Hashtable();
		static private Hashtable processGrids = new Hashtable();

		static public GridEntry getGridEntry(string UDPAddress, int UDPPort, string mailAddress, string url, string parm, Grid grid) {
			lock(typeof(GridEntry)) {
				GridEntry ge;
				string key=GenKey(UDPAddress, UDPPort, mailAddress);
				if(grids.ContainsKey(key)) {
					// Example: a second registration for key "host:5000" reads the stored 0,
					// stores 1 and puts its grid at index 1.
					int cnt=(int) grids[key]+1;
					grids[key]=cnt;
					ge=new GridEntry(UDPAddress, UDPPort, mailAddress, cnt, url, parm);
					ArrayList al=(ArrayList) processGrids[key];
					al.Insert(cnt, grid);
				} else {
					grids.Add(key, 0);
					ge=new GridEntry(UDPAddress, UDPPort, mailAddress, 0, url, parm);
					ArrayList al=new ArrayList();
					al.Insert(0, grid);
					processGrids.Add(key, al);
				}
				return ge;
			}
		}

		/// <summary>
		/// Joins the non-null parts as the address, then ":port" when the port is non-zero, then
		/// "&amp;mail". For example, "host", 5000 and "a@b" give "host:5000&amp;a@b".
		/// </summary>
		static string GenKey(string UDPAddress, int UDPPort, string mailAddress) {
			string key=null;
			if(UDPAddress!=null) {
				key=UDPAddress;
				if(UDPPort!=0)
					key+=":"+UDPPort;
			}
			if(mailAddress!=null)
				if(key==null)
					key=mailAddress;
				else
					key+="&"+mailAddress;
			return key;
		}

		static public Grid getGrid(GridEntry ge) {
			lock(typeof(GridEntry)) {
				string key=GenKey(ge.UDPAddress, ge.UDPPort, ge.mailAddress);
				if(!processGrids.Contains(key))
					return null;
				ArrayList al=(ArrayList) processGrids[key];
				return (Grid) al[ge.gridNb];
			}
		}

		public GridEntry(string UDPAddress, int UDPPort, string mailAddress, int gridNb, string activeNamingUrl, string parm)
		{
			this.UDPAddress=UDPAddress;
			if(UDPAddress!=null) {
				// The host name is resolved once, here, and only the first returned address is
				// kept in addr.
				IPHostEntry dns=Dns.GetHostByName(UDPAddress);
				this.addr=dns.AddressList[0];
			}
			this.UDPPort=UDPPort;
			this.mailAddress=mailAddress;
			this.gridNb=gridNb;
			this.activeNamingUrl=activeNamingUrl;
			this.parm=parm;
		}
	}
}
