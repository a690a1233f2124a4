/*
 * Runs a UDP grid listener on a background thread, sends it one serialized DatagramWrapper array
 * from a second socket, then polls for the message and prints it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using PageBoxGrid;

// A grid on 127.0.0.1:9100 receives one DatagramWrapper[] sent from another UdpClient.
class Example
{
	static void Main()
	{
		Grid grid=new Grid("127.0.0.1", 9100, null, null, null);
		UDPListener listener=new UDPListener("127.0.0.1", 9100, new Log("example.log"), grid);
		Thread t=new Thread(new ThreadStart(listener.ThreadRun));
		t.IsBackground=true;
		t.Start();
		// Lets the listener thread start before the datagram is sent.
		Thread.Sleep(500);

		MemoryStream m=new MemoryStream();
		// 7 is the sender's grid number, printed back as gridNb.
		new BinaryFormatter().Serialize(m, new DatagramWrapper[] { new DatagramWrapper("Hello grid", 7, grid.ge.gridNb) });
		UdpClient sender=new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9101));
		sender.Send(m.ToArray(), (int) m.Length, new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9100));

		UDPMessage msg=null;
		// At most 50 polls 100 ms apart, about five seconds in all.
		for(int i=0; i<50 && msg==null; i++) {
			Thread.Sleep(100);
			msg=listener.Receive(grid.ge.gridNb);
		}
		if(msg==null)
			Console.WriteLine("Nothing received");
		else
			Console.WriteLine("Received \""+msg.o+"\" from "+msg.addr+":"+msg.port+" grid "+msg.gridNb);
	}
}
