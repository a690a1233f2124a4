/*
 * A serializable range of user numbers, from userLow to userHigh, with a location.
 */
using System;

namespace PolCommon
{
	[Serializable]
	public class PolarisKR
	{
		public int userLow;
		public int userHigh;
		public string location;
	}
}
