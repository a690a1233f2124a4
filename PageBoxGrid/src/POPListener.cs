/*
 * Polls a POP3 mailbox for grid messages and hands them to the registered grids. Each round of
 * ThreadRun connects, reads and deletes every message, quits, then waits for the timeout. Connect
 * must succeed first, because GetMessages, ProcessMessage and Disconnect all write to the shared
 * stream ns. A mail whose subject names PageBoxGrid has its body decoded from base64 and
 * deserialized into DatagramWrapper records. GridQueue buffers each grid's payloads, or passes
 * them straight to the Grid's notification target when one is set.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace PageBoxGrid
{
	public class POPListener
	{
		private Thread listenerThread;
		private Hashtable clients=new Hashtable();
		private bool toStop=false;
		private char[] blankSep={' '};
		private string POPServer;
		private string POPUser;
		private string POPPassword;
		private Log log;
		private NetworkStream ns;
		private TimeSpan timeout;

		public POPListener(string POPServer, string POPUser, string POPPassword, Log log, double timeout, Grid grid)
		{
			this.POPServer=POPServer;
			this.POPUser=POPUser;
			this.POPPassword=POPPassword;
			this.log=log;
			this.timeout=TimeSpan.FromMinutes(timeout);
			addClient(grid);
		}

		private void addClient(Grid grid) {
			lock(this) {
				clients.Add(grid.ge.gridNb, new GridQueue(grid));
			}
		}

		public void ThreadRun() {
			while(!toStop) {
				if(this.Connect()) {
					GetMessages();
					Disconnect();
				}
				// The wait runs the full interval unless the listener's monitor is pulsed. stop
				// only sets the flag, so the loop exits after the current wait.
				lock(this) {
					Monitor.Wait(this, timeout);
				}
			}
		}

		public void stop() {
			lock(this) {
				toStop=true;
			}
		}

		private bool Connect() {
			TcpClient tc;
			try {
				// Port 110 is the standard POP3 port. The greeting line is read and discarded,
				// then USER and PASS must each be answered with +OK.
				tc= new TcpClient(POPServer, 110);
				ns=tc.GetStream();
				StreamReader sr = new StreamReader(ns);
				sr.ReadLine(); //read hello from server
				string cmd="USER "+POPUser+"\r\n";
				byte[] outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
				ns.Write(outb, 0, outb.Length);
				string res=sr.ReadLine();
				if(res==null || !res.StartsWith("+OK")) {
					log.write("POPListener.Connect "+res);
					ns.Close();
					return false;
				}
				cmd="PASS "+POPPassword+"\r\n";
				outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
				ns.Write(outb, 0, outb.Length);
				res=sr.ReadLine();
				if(res==null || !res.StartsWith("+OK")) {
					log.write("POPListener.Connect "+res);
					ns.Close();
					return false;
				}
			} catch(InvalidOperationException) {
				log.write("POPListener.Connect unable to connect to "+POPServer);
				return false;
			} catch(SocketException) {
				log.write("POPListener.Connect unable to connect to "+POPServer);
				return false;
			}
			return true;
		}

		private void GetMessages() {
			string cmd="STAT\r\n";
			byte[] outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
			ns.Write(outb, 0, outb.Length);
			StreamReader sr = new StreamReader(ns);
			string res=sr.ReadLine();
			if(!res.StartsWith("+OK"))
				log.write("POPListener.GetMessages "+res);
			else {
				// STAT replies "+OK count size". For "+OK 3 1200", nb is 3 and messages 1 to 3 are
				// fetched, because POP3 numbers messages from 1.
				string[] rep=res.Split(blankSep);
				int nb=Convert.ToInt32(rep[1]);
				for(int i=1; i<nb+1; i++)
					ProcessMessage(i);
			}
		}

		private void ProcessMessage(int msgnb) {
			string cmd="RETR "+msgnb+"\r\n";
			byte[] outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
			ns.Write(outb, 0, outb.Length);
			StreamReader sr = new StreamReader(ns);
			string res=sr.ReadLine();
			if(!res.StartsWith("+OK"))
				log.write("POPListener.GetMessages "+res);
			else {
				bool body=false;
				string mailFrom=null;
				StringBuilder content=new StringBuilder("");
				// Header lines are read until the first empty line. After it, every line up to the
				// lone "." terminator is body text, with CRLF restored.
				while(true) {
					res=sr.ReadLine();
					if(res.Equals("."))
						break;
					if(body)
						content.Append(res+"\r\n");
					else {
						if(res.StartsWith("From:")) {
							string[] rep=res.Split(blankSep);
							for(int i=0; i<rep.Length; i++) {
								if(rep[i].IndexOf('@')==-1)
									continue;
								if(!rep[i].StartsWith("<"))
									mailFrom=rep[i];
								else
									mailFrom=rep[i].Substring(1,rep[i].Length-2);
							}
						}
						// A mail without PageBoxGrid in its subject is read to its end. Its
						// content stays empty, so it is deleted but never queued.
						if(res.StartsWith("Subject:") && res.IndexOf("PageBoxGrid")==-1) {
							// Ignore mails with wrong subject
							while(res!=null && !res.Equals("."))
								res=sr.ReadLine();
							break;
						}
						if(res.Length==0)
							body=true;
					}
				}
				cmd="DELE "+msgnb+"\r\n";
				outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
				ns.Write(outb, 0, outb.Length);
				// Read answer of POP server
				sr.ReadLine();
				if(content.Length>0)
					QueueMessage(content, mailFrom);
			}
		}

		private void Disconnect() {
			string cmd="QUIT\r\n";
			byte[] outb=Encoding.ASCII.GetBytes(cmd.ToCharArray());
			ns.Write(outb, 0, outb.Length);
			ns.Close();
		}

		/// <summary>
		/// The whole body is one base64 string, and the decoder ignores the line breaks in it. A
		/// failure to decode or deserialize is logged and drops the entire mail.
		/// </summary>
		private void QueueMessage(StringBuilder body, string mailFrom) {
			BinaryFormatter b = new BinaryFormatter();
			b.Binder=new GridBinder();
			DatagramWrapper[] wrapper;
			try {
				MemoryStream m=new MemoryStream(Convert.FromBase64String(body.ToString()));
				wrapper=(DatagramWrapper[]) b.Deserialize(m);
			} catch(Exception e) {
				log.write("POPListener.QueueMessage "+e.Message);
				return;
			}
			for(int i=0; i<wrapper.Length; i++) {
				if(wrapper[i].o is GridCommand) {
					GridCommand cmd=(GridCommand) wrapper[i].o;
					IDictionaryEnumerator it=clients.GetEnumerator();
					GridQueue grid;
					while(it.MoveNext()) {
						grid=(GridQueue) it.Value;
						cmd.Update(grid.client);
					}
					continue;
				} else {
					GridQueue client;
					lock(this) {
						// A gridNb of -2 sends the payload to every registered grid. Any other
						// number goes only to that grid, and the payload is dropped if no grid has
						// that number.
						if(wrapper[i].gridNb!=-2) {
							client=(GridQueue) clients[wrapper[i].gridNb];
							if(client!=null)
								client.Enqueue(wrapper[i].o, mailFrom, wrapper[i].gridNbFrom);
						} else {
							IDictionaryEnumerator it=clients.GetEnumerator();
							while(it.MoveNext()) {
								client=(GridQueue) it.Value;
								client.Enqueue(wrapper[i].o, mailFrom, wrapper[i].gridNbFrom);
							}
						}
					}
				}
			}
		}

		public SMTPMessage Receive(int gridNb) {
			lock(this) {
				GridQueue client=(GridQueue) clients[gridNb];
				return client.Dequeue();
			}
		}

		public void UnsetReceivePending(int gridNb) {
			lock(this) {
				GridQueue client=(GridQueue) clients[gridNb];
				client.UnsetReceivePending();
			}
		}

		static private Hashtable servers=new Hashtable();
	}


	/// <summary>
	/// Inbox of mail payloads for one grid. It locks and pulses the Grid object, so its state
	/// shares that Grid's monitor.
	/// </summary>
	public class GridQueue {
		public Grid client;
		private Queue clientQueue=new Queue();
		private bool receivePending=false;

		public GridQueue(Grid grid) {
			client=grid;
		}

		public void Enqueue(object o, string mailFrom, int gridNbFrom) {
			lock(client) {
				// When the Grid has gc set, the payload goes straight to gc.Notify with an origin
				// built from the sender, and it is not queued.
				if(client.gc!=null)
					client.gc.Notify(Transport.SMTP, client.GetOriginFromMail(mailFrom, gridNbFrom), o);
				else {
					clientQueue.Enqueue(new SMTPMessage(o, mailFrom, gridNbFrom));
					if(receivePending)
						Monitor.Pulse(client);
				}
			}
		}

		public SMTPMessage Dequeue() {
			lock(client) {
				// An empty queue returns null and records that a reader is waiting, so the next
				// Enqueue pulses the Grid's monitor.
				if(clientQueue.Count==0) {
					receivePending=true;
					return null;
				}
				receivePending=false;
				return (SMTPMessage) clientQueue.Dequeue();
			}
		}

		public void UnsetReceivePending() {
			lock(client) {
				receivePending=false;
			}
		}

		public int MsgQueued {
			get {
				lock(client) {
					return clientQueue.Count;
				}
			}
		}
	}

	public class SMTPMessage {
		public object o;
		public string mailAddress;
		public int gridNb;
		public SMTPMessage(object o, string mailAddress, int gridNb) {
			this.o=o;
			this.mailAddress=mailAddress;
			this.gridNb=gridNb;
		}
	}
}
