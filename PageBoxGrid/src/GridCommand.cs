/*
 * Carries an add or remove change to a grid's list of destinations, copied from a GridEntry, and
 * applies it to a Grid. Each listener deserializes a GridCommand from incoming traffic and calls
 * Update once per registered Grid. Update holds the Grid's lock while it edits the mailDests and
 * UDPDests tables and swaps in a rebuilt destinations array.
 */
using System;
using System.Collections;
using System.Net;

namespace PageBoxGrid
{
	[Serializable]
	public class GridCommand
	{
		public Command cmd;
		public string UDPAddress;
		public IPAddress addr;
		public int UDPPort;
		public string mailAddress;
		public int gridNb;
		public string activeNamingUrl;
		public string parm;

		public GridCommand(GridEntry ge, Command cmd)
		{
			this.cmd=cmd;
			UDPAddress=ge.UDPAddress;
			addr=ge.addr;
			UDPPort=ge.UDPPort;
			mailAddress=ge.mailAddress;
			gridNb=ge.gridNb;
			activeNamingUrl=ge.activeNamingUrl;
			parm=ge.parm;
		}

		/// <summary>
		/// Compares the addressing fields only. cmd and parm are ignored, so a Remove matches an
		/// entry whatever its parm.
		/// </summary>
		public bool Matches(GridEntry ge) {
			return Object.Equals(UDPAddress, ge.UDPAddress) &&
			Object.Equals(addr, ge.addr) &&
			UDPPort==ge.UDPPort &&
			Object.Equals(mailAddress, ge.mailAddress) &&
			gridNb==ge.gridNb &&
			Object.Equals(activeNamingUrl, ge.activeNamingUrl);
		}

		public void Update(Grid grid) {
			lock(grid) {
				ArrayList al=null;
				switch(cmd) {
					case Command.Add:
						if(mailAddress!=null) {
							al=(ArrayList) grid.mailDests[mailAddress];
							if(al==null)
								grid.mailDests[mailAddress]=al=new ArrayList();
							al.Add(gridNb);
						}
						if(UDPAddress!=null && UDPPort!=0) {
							// UDP targets are keyed by resolved address and port, so two host
							// names that resolve to the same address share one list of grid
							// numbers.
							al=(ArrayList) grid.UDPDests[new IPEndPoint(addr, UDPPort)];
							if(al==null)
								grid.UDPDests[new IPEndPoint(addr, UDPPort)]=al=new ArrayList();
							al.Add(gridNb);
						}
						// The destinations array is copied, extended and reassigned rather than
						// edited in place.
						al=new ArrayList(grid.destinations);
						al.Add(getGridEntry());
						break;
					case Command.Remove:
						if(mailAddress!=null) {
							al=(ArrayList) grid.mailDests[mailAddress];
							if(al!=null)
								al.Remove(gridNb);
						}
						if(UDPAddress!=null && UDPPort!=0) {
							al=(ArrayList) grid.UDPDests[new IPEndPoint(addr, UDPPort)];
							if(al!=null)
								al.Remove(gridNb);
						}
						al=new ArrayList();
						for(int i=0; i<grid.destinations.Length; i++) {
							if(!Matches(grid.destinations[i]))
								al.Add(grid.destinations[i]);
						}
						break;
				}
				// Any command other than Add or Remove leaves al null, so the current destinations
				// array is kept.
				if(al!=null)
					grid.destinations=(GridEntry[]) al.ToArray(typeof(GridEntry));
			}
		}

		private GridEntry getGridEntry() {
			return new GridEntry(UDPAddress, UDPPort, mailAddress, gridNb, activeNamingUrl, parm);
		}
	}
}
