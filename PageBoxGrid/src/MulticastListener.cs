/*
 * Receives multicast datagrams for registered grids and hands on their contents. ThreadRun binds
 * the port, joins the group with the given ttl and loops on Receive, and GridBinder is used to
 * deserialize each datagram into a MulticastWrapper. A GridCommand is applied to every registered
 * Grid, and any other payload is queued for every grid with the sender address, port and grid
 * number taken from the wrapper. Consumers poll their own queue by grid number through Receive.
 */
using System.Web;
using System.Web.Services;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace PageBoxGrid
{
	public class MulticastListener
	{
		private Log log;
		private string UDPAddress;
		private int UDPPort;
		private int ttl;
		private Thread listenerThread;
		private Hashtable clients=new Hashtable();
		private bool toStop=false;

		public MulticastListener(string UDPAddress, int UDPPort, int ttl, Log log, Grid grid)
		{
			this.UDPAddress=UDPAddress;
			this.UDPPort=UDPPort;
			this.log=log;
			this.ttl=ttl;
			addClient(grid);
		}

		private void addClient(Grid grid) {
			lock(this) {
				// Grids are keyed by gridNb, and Hashtable.Add throws if that number is already
				// registered.
				clients.Add(grid.ge.gridNb, new UDPQueue(grid));
			}
		}

		public void ThreadRun() {
			UdpClient receivingUdpClient = new UdpClient(UDPPort);
			receivingUdpClient.JoinMulticastGroup(IPAddress.Parse(UDPAddress), ttl);
			IPEndPoint RemoteIpEndPoint = null;
			// Receive blocks, so toStop is only checked between datagrams and stop takes effect
			// after the next datagram arrives.
			while(!toStop) {
				byte[] receiveBytes = receivingUdpClient.Receive(ref RemoteIpEndPoint);
				QueueMessage(receiveBytes);
			}
		}

		public void stop() {
			lock(this) {
				toStop=true;
			}
		}

		private void QueueMessage(byte[] buf) {
			BinaryFormatter b = new BinaryFormatter();
			b.Binder=new GridBinder();
			MemoryStream m=new MemoryStream(buf);
			MulticastWrapper wrapper;
			try {
				wrapper = (MulticastWrapper) b.Deserialize(m);
			} catch(System.Exception e) {
				// A datagram that cannot be decoded is logged and dropped.
				log.write("MulticastListener.QueueMessage "+e.Message);
				return;
			}
			if(wrapper.o is GridCommand) {
				GridCommand cmd=(GridCommand) wrapper.o;
				IDictionaryEnumerator it=clients.GetEnumerator();
				UDPQueue grid;
				while(it.MoveNext()) {
					grid=(UDPQueue) it.Value;
					cmd.Update(grid.client);
				}
			} else {
				UDPQueue client;
				lock(this) {
					IDictionaryEnumerator it=clients.GetEnumerator();
					while(it.MoveNext()) {
						client=(UDPQueue) it.Value;
						client.Enqueue(wrapper.o, wrapper.addrFrom, wrapper.portFrom, wrapper.gridNbFrom);
					}
				}
			}
		}

		public UDPMessage Receive(int gridNb) {
			lock(this) {
				UDPQueue client=(UDPQueue) clients[gridNb];
				return client.Dequeue();
			}
		}

		public void UnsetReceivePending(int gridNb) {
			lock(this) {
				UDPQueue client=(UDPQueue) clients[gridNb];
				client.UnsetReceivePending();
			}
		}

		static private Hashtable servers=new Hashtable();
	}
}
