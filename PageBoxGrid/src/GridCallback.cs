/*
 * Receiver contract for deletion notices and for objects tagged with their transport and origin.
 */
using System;

namespace PageBoxGrid
{
	public interface GridCallback
	{
		void _Deleted(Transport transport_mode);
		void _Deleted(Object o, Transport transport_mode);
		void Notify(Transport transport_mode, int from, Object o);
	}

}
