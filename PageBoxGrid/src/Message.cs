/*
 * Holds a received object together with its sender number and the transport it arrived by.
 */
using System.Web;
using System.Web.Services;

namespace PageBoxGrid
{
	public class Message
	{
		public object recv;
		public int from;
		public Transport transport_mode;

		public Message()
		{
		}
	}
}
