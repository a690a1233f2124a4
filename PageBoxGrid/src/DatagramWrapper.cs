/*
 * Serializable envelope carrying an object with source and target grid numbers; -1 means unset.
 */
using System;

namespace PageBoxGrid
{
	[Serializable]
	public class DatagramWrapper
	{
		public Object o = null;
		public int gridNbFrom = -1;
		public int gridNb = -1;
		public String objectClass = null;
		public DatagramWrapper(Object o, int gridNbFrom, int gridNb)
		{
			this.o=o;
			this.gridNb = gridNb;
			this.gridNbFrom = gridNbFrom;
			// Throws if o is null, because its runtime type name is read.
			this.objectClass=o.GetType().FullName;
		}

		public DatagramWrapper(){
		}
    }
}
