/*
 * Keeps a grid's own entry and its known members, and maps a message's origin to an index in
 * destinations: by address, UDP port and grid number, or by mail address and grid number, with -1
 * when no member matches.
 */
using System;
using System.Collections;
using System.Net;

namespace PageBoxGrid
{
	public class Grid
	{
		public GridEntry ge;
		public GridCallback gc=null;
		public GridEntry[] destinations=new GridEntry[0];
		public Hashtable mailDests=new Hashtable();
		public Hashtable UDPDests=new Hashtable();

		public Grid(string UDPAddress, int UDPPort, string mailAddress, string url, string parm)
		{
			ge=GridEntry.getGridEntry(UDPAddress, UDPPort, mailAddress, url, parm, this);
		}

		public int GetOriginFromUDP(IPAddress addr, int port, int gridNb) {
			for(int i=0; i<destinations.Length; i++) {
				// Object.Equals accepts nulls on either side.
				if(Object.Equals(destinations[i].addr, addr) && destinations[i].UDPPort==port && destinations[i].gridNb==gridNb)
					return i;
			}
			return -1;
		}

		public int GetOriginFromMail(string mailAddress, int gridNb) {
			for(int i=0; i<destinations.Length; i++) {
				if(Object.Equals(destinations[i].mailAddress, mailAddress) && destinations[i].gridNb==gridNb)
					return i;
			}
			return -1;
		}
	}
}
