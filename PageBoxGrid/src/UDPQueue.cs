/*
 * Buffers incoming UDP objects for a Grid. Enqueue drops messages whose address, port and grid
 * number match client.ge, hands them to client.gc when that is set, and queues them otherwise.
 * Dequeue returns null when the queue is empty and sets a flag so that the next Enqueue pulses the
 * client monitor. All queue state is guarded by locking client.
 */
using System;
using System.Threading;
using System.Net;

namespace PageBoxGrid
{
	public class UDPQueue
	{
		public Grid client;
		private System.Collections.Queue clientQueue = new System.Collections.Queue ();
		private bool receivePending = false;
		public UDPQueue(Grid grid)
		{
			this.client = grid;
		}

		public void Enqueue(Object o, System.Net.IPAddress addrFrom, int portFrom, int gridNbFrom)
		{
			if (Object.Equals (client.ge.addr, addrFrom) && client.ge.UDPPort == portFrom && client.ge.gridNb == gridNbFrom)
				return;

			lock (client)
			{
				if (client.gc != null)
					client.gc.Notify (Transport.UDP, client.GetOriginFromUDP (addrFrom, portFrom, gridNbFrom), o);
				else
				{
					clientQueue.Enqueue (new UDPMessage (o, addrFrom, portFrom, gridNbFrom));
					// The pulse only matters when an earlier Dequeue found the queue empty and a
					// thread is waiting on client.
					if (receivePending)
						Monitor.Pulse (client);
				}
			}
		}

		public UDPMessage Dequeue()
		{
			lock (client)
			{
				if (clientQueue.Count == 0)
				{
					receivePending = true;
					return null;
				}
				receivePending = false;
				return (UDPMessage) clientQueue.Dequeue ();
			}
		}

		public void UnsetReceivePending()
		{
			lock (client)
			{
				receivePending = false;
			}
		}
		public int MsgQueued{
			get{
				lock (client){
					return clientQueue.Count;
				}
			}
		}
	}

}
