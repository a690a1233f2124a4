/*
 * Receives unicast datagrams for registered grids on one bound address and port. UDPAddressPort is
 * an address and port pair that compares and hashes by value, so it can serve as a Hashtable key.
 * ThreadRun resolves the host, binds to its first address and loops on Receive, and GridBinder is
 * used to deserialize each datagram into an array of DatagramWrapper records. GridCommand records
 * are applied to every registered Grid. Other payloads are queued by target grid number, with the
 * sender address and port taken from the socket.
 */
using System;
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
	public class UDPAddressPort {
		public string addr="";
		public int port=0;
		private int hashCode=0;

		public UDPAddressPort(string addr, int port) {
			this.addr=addr;
			this.port=port;
		}

		public UDPAddressPort() {
		}

		/// <summary>
		/// The hash of "addr:port" is cached in hashCode, where 0 means not yet computed. A string
		/// whose hash is 0 is therefore hashed again on every call.
		/// </summary>
		public override int GetHashCode() {
			if(hashCode==0) {
				string fullAddr=addr+":"+port;
				hashCode=fullAddr.GetHashCode();
			}
			return hashCode;
		}

		public override bool Equals(object uap) {
			if(!(uap is UDPAddressPort))
				return false;
			UDPAddressPort t=(UDPAddressPort) uap;
			if(t.addr.Equals(addr) &&  t.port==port)
				return true;
			return false;
		}
	}



	public class UDPListener
	{
		private Log log;
		private string UDPAddress;
		private int UDPPort;
		private Thread listenerThread;
		private Hashtable clients=new Hashtable();
		private bool toStop=false;

		public UDPListener(string UDPAddress, int UDPPort, Log log, Grid grid)
		{
			this.UDPAddress=UDPAddress;
			this.UDPPort=UDPPort;
			this.log=log;
			addClient(grid);
		}

		private void addClient(Grid grid) {
			lock(this) {
				clients.Add(grid.ge.gridNb, new UDPQueue(grid));
			}
		}

		public void ThreadRun() {
			IPHostEntry dns=Dns.GetHostByName(UDPAddress);
			UdpClient receivingUdpClient = new UdpClient(new IPEndPoint(dns.AddressList[0], UDPPort));
			IPEndPoint RemoteIpEndPoint = null;
			// Receive blocks, so a stop request is only seen after the next datagram arrives.
			while(!toStop) {
				byte[] receiveBytes = receivingUdpClient.Receive(ref RemoteIpEndPoint);
				QueueMessage(RemoteIpEndPoint.Address,  RemoteIpEndPoint.Port, receiveBytes);
			}
		}

		public void stop() {
			lock(this) {
				toStop=true;
			}
		}

		private void QueueMessage(IPAddress remoteAddr, int remotePort, byte[] buf) {
			BinaryFormatter b = new BinaryFormatter();
			b.Binder=new GridBinder();
			MemoryStream m=new MemoryStream(buf);
			DatagramWrapper[] wrapper;
			try {
				wrapper = (DatagramWrapper[]) b.Deserialize(m);
			} catch(Exception e) {
				log.write("UDPListener.QueueMessage "+e.Message);
				return;
			}
			for(int i=0; i<wrapper.Length; i++) {
				if(wrapper[i].o is GridCommand) {
					GridCommand cmd=(GridCommand) wrapper[i].o;
					IDictionaryEnumerator it=clients.GetEnumerator();
					UDPQueue grid;
					while(it.MoveNext()) {
						grid=(UDPQueue) it.Value;
						cmd.Update(grid.client);
					}
					continue;
				}
				UDPQueue client;
				lock(this) {
					// gridNb -2 fans the payload out to every registered grid. With any other
					// number, a target that is not registered drops it.
					if(wrapper[i].gridNb!=-2) {
						client=(UDPQueue) clients[wrapper[i].gridNb];
						if(client!=null)
							client.Enqueue(wrapper[i].o, remoteAddr, remotePort, wrapper[i].gridNbFrom);
					} else {
						IDictionaryEnumerator it=clients.GetEnumerator();
						while(it.MoveNext()) {
							client=(UDPQueue) it.Value;
							client.Enqueue(wrapper[i].o, remoteAddr, remotePort, wrapper[i].gridNbFrom);
						}
					}
				}
			}
		}
		/// <summary>
		/// Looks up the grid's queue by number and returns whatever its Dequeue yields.
		/// </summary>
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
