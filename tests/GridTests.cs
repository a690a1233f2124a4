/*
 * Exercises the UDP and multicast listeners, the UDP queue and grid commands over loopback: each
 * test sends serialized wrappers from its own bound port and polls for the result.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using PageBoxGrid;
using Xunit;

// The grid transports as a caller uses them: a listener's ThreadRun on a thread of its own.
public class GridTests
{
	/// <summary>
	/// Notify strings read "mode from object", where from is the sender's index in destinations.
	/// </summary>
	public class Recorder : GridCallback
	{
		public ArrayList received=new ArrayList();
		public void _Deleted(Transport transport_mode) {}
		public void _Deleted(object o, Transport transport_mode) {}
		public void Notify(Transport transport_mode, int from, object o) {
			// The test thread reads the list while another thread adds to it.
			lock(received) {
				received.Add(transport_mode+" "+from+" "+o);
			}
		}
	}

	/// <summary>
	/// A background thread does not keep the test process alive; the pause gives it time to start
	/// before anything is sent.
	/// </summary>
	internal static void Start(ThreadStart run)
	{
		Thread t=new Thread(run);
		t.IsBackground=true;
		t.Start();
		Thread.Sleep(300);
	}

	internal static byte[] Serialize(object o)
	{
		MemoryStream m=new MemoryStream();
		new BinaryFormatter().Serialize(m, o);
		return m.ToArray();
	}

	/// <summary>
	/// Checks done every 100 ms, at most 100 times, so it gives up after about ten seconds and
	/// returns false.
	/// </summary>
	internal static bool Until(Func<bool> done)
	{
		for(int i=0; i<100; i++) {
			if(done())
				return true;
			Thread.Sleep(100);
		}
		return false;
	}

	/// <summary>
	/// Sends one wrapper in an array, the form the listeners get in every test.
	/// </summary>
	static void Send(UdpClient from, int port, object o, int gridNbFrom, int gridNb)
	{
		byte[] b=Serialize(new DatagramWrapper[] { new DatagramWrapper(o, gridNbFrom, gridNb) });
		from.Send(b, b.Length, new IPEndPoint(IPAddress.Parse("127.0.0.1"), port));
	}

	[Fact]
	public void UDPListenerQueuesWhatAPeerSends()
	{
		Grid grid=new Grid("127.0.0.1", 9310, null, null, null);
		UDPListener listener=new UDPListener("127.0.0.1", 9310, new Log(Path.GetTempFileName()), grid);
		Start(new ThreadStart(listener.ThreadRun));
		UdpClient peer=new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9311));
		// A type that is not the grid's and a grid number that has no client are dropped.
		Send(peer, 9310, new ArrayList(), 3, grid.ge.gridNb);
		Send(peer, 9310, "lost", 3, 99);
		Send(peer, 9310, "hello", 3, grid.ge.gridNb);
		UDPMessage msg=null;
		Assert.True(Until(() => (msg=listener.Receive(grid.ge.gridNb))!=null));
		Assert.Equal("hello", msg.o);
		Assert.Equal(IPAddress.Parse("127.0.0.1"), msg.addr);
		// The message carries the sender's bound port and its own grid number 3, not the number it
		// was sent to.
		Assert.Equal(9311, msg.port);
		Assert.Equal(3, msg.gridNb);
		peer.Close();
	}

	[Fact]
	public void UDPQueueDropsWhatTheGridSentToItself()
	{
		Grid grid=new Grid("127.0.0.1", 9315, null, null, null);
		UDPQueue queue=new UDPQueue(grid);
		// A message with the same address, port and grid number as the grid's own entry is not
		// queued; one with a different grid number is.
		queue.Enqueue("self", grid.ge.addr, grid.ge.UDPPort, grid.ge.gridNb);
		Assert.Equal(0, queue.MsgQueued);
		queue.Enqueue("peer", grid.ge.addr, grid.ge.UDPPort, grid.ge.gridNb+1);
		Assert.Equal(1, queue.MsgQueued);
	}

	[Fact]
	public void GridCommandsUpdateTheMembersAndTheCallbackGetsTheOrigin()
	{
		Grid grid=new Grid("127.0.0.1", 9320, null, null, null);
		UDPListener listener=new UDPListener("127.0.0.1", 9320, new Log(Path.GetTempFileName()), grid);
		Start(new ThreadStart(listener.ThreadRun));
		UdpClient peer=new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9321));
		GridEntry member=new GridEntry("127.0.0.1", 9321, null, 5, null, null);
		IPEndPoint memberEnd=new IPEndPoint(member.addr, 9321);

		// Grid commands go to grid number -2. Add appends the member to destinations and its grid
		// number 5 to the list UDPDests keeps for its endpoint.
		Send(peer, 9320, new GridCommand(member, Command.Add), 5, -2);
		Assert.True(Until(() => grid.destinations.Length==1));
		Assert.Equal(5, grid.destinations[0].gridNb);
		Assert.Equal(new ArrayList(new int[] { 5 }), grid.UDPDests[memberEnd]);

		Recorder recorder=new Recorder();
		grid.gc=recorder;
		Send(peer, 9320, "ping", 5, grid.ge.gridNb);
		Assert.True(Until(() => recorder.received.Count==1));
		// from is 0 because the sender's address, port and grid number 5 match destinations[0].
		Assert.Equal("UDP 0 ping", recorder.received[0]);

		Send(peer, 9320, new GridCommand(member, Command.Remove), 5, -2);
		Assert.True(Until(() => grid.destinations.Length==0));
		// Remove empties the endpoint's list but leaves the key.
		Assert.Empty((ArrayList) grid.UDPDests[memberEnd]);
		peer.Close();
	}

	[Fact]
	public void MulticastListenerQueuesWhatAPeerSends()
	{
		Grid grid=new Grid("127.0.0.1", 9330, null, null, null);
		MulticastListener listener=new MulticastListener("239.1.2.3", 9330, 1, new Log(Path.GetTempFileName()), grid);
		Start(new ThreadStart(listener.ThreadRun));
		UdpClient peer=new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9331));
		// Sends the multicast out through the loopback interface.
		peer.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Parse("127.0.0.1").GetAddressBytes());
		// MulticastWrapper carries the object, the sender's grid number, address and port. The
		// ArrayList one is refused, so the message received is the second.
		byte[] refused=Serialize(new MulticastWrapper(new ArrayList(), 4, IPAddress.Parse("127.0.0.1"), 9331));
		peer.Send(refused, refused.Length, new IPEndPoint(IPAddress.Parse("239.1.2.3"), 9330));
		byte[] b=Serialize(new MulticastWrapper("to all", 4, IPAddress.Parse("127.0.0.1"), 9331));
		peer.Send(b, b.Length, new IPEndPoint(IPAddress.Parse("239.1.2.3"), 9330));
		UDPMessage msg=null;
		Assert.True(Until(() => (msg=listener.Receive(grid.ge.gridNb))!=null));
		Assert.Equal("to all", msg.o);
		Assert.Equal(9331, msg.port);
		Assert.Equal(4, msg.gridNb);
		peer.Close();
	}
}
