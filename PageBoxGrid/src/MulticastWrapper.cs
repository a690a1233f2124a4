/*
 * Serializable envelope for a multicast object that records the sender's grid number, address and
 * port.
 */
using System;
using System.Net;

namespace PageBoxGrid
{
	[Serializable]
	public class MulticastWrapper
	{
		public Object o = null;
		public int gridNbFrom = -1;
		public String objectClass = null;
		public IPAddress addrFrom;
		public int portFrom;
		public MulticastWrapper(Object o, int gridNbFrom, IPAddress addrFrom, int portFrom)
		{
			this.o=o;
			this.gridNbFrom = gridNbFrom;
			// A null o throws here, since its type name is read.
			this.objectClass=o.GetType().FullName;
			this.addrFrom = addrFrom;
			this.portFrom = portFrom;
        }
    }
}
