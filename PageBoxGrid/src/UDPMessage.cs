/*
 * Plain holder pairing a received object with the sender's address, port and grid number, as
 * queued by UDPQueue.
 */
using System;
using System.Net;

namespace PageBoxGrid
{
	public class UDPMessage
	{
		public Object o;
		public System.Net.IPAddress addr;
		public int port;
		public int gridNb;

		public UDPMessage(Object o, IPAddress addr, int port, int gridNb)
		{
			this.o=o;
			this.addr=addr;
			this.port=port;
			this.gridNb=gridNb;
		}
	}
}
