/*
 * Drops mails into the POP3 server's maildir and checks what POPListener makes of them. Grid mails
 * are decoded, their commands applied and their messages queued, every mail is then deleted, and a
 * refused login or unreachable server shows up in the listener's log.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using PageBoxGrid;
using Xunit;

// POPListener against the POP3 server that test.sh starts on 127.0.0.1:110 (user grid, password secret).
public class MailTests
{
	static string maildir=Environment.GetEnvironmentVariable("POP3_MAILDIR");

	/// <summary>
	/// The mail is written to tmp and then moved into new, as maildir requires, so the server never
	/// sees a half-written mail.
	/// </summary>
	static void Deliver(string name, string subject, string body)
	{
		string tmp=Path.Combine(maildir, "tmp/"+name);
		File.WriteAllText(tmp, "From: Peer <peer@localhost>\r\nSubject: "+subject+"\r\n\r\n"+body+"\r\n");
		File.Move(tmp, Path.Combine(maildir, "new/"+name));
	}

	/// <summary>
	/// Mails still waiting or already seen; zero once the listener has deleted them all.
	/// </summary>
	static int Mails()
	{
		return Directory.GetFiles(Path.Combine(maildir, "new")).Length+Directory.GetFiles(Path.Combine(maildir, "cur")).Length;
	}

	static string LogText(Log log)
	{
		// A missing log reads as empty; FileShare.ReadWrite lets the read proceed while the log is
		// open for writing elsewhere.
		if(!File.Exists(log.filename))
			return "";
		using(StreamReader sr=new StreamReader(new FileStream(log.filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			return sr.ReadToEnd();
	}

	[Fact]
	public void POPListenerQueuesGridMailsAndDeletesAll()
	{
		Grid grid=new Grid(null, 0, "grid@localhost", null, null);
		GridEntry peer=new GridEntry("127.0.0.1", 9342, "peer@localhost", 2, null, null);
		// One body carries a GridCommand Add for the peer, sent to grid number -2, followed by a
		// message for this grid.
		byte[] b=GridTests.Serialize(new DatagramWrapper[] {
			new DatagramWrapper(new GridCommand(peer, Command.Add), 2, -2),
			new DatagramWrapper("by mail", 2, grid.ge.gridNb) });
		// Same payload under another subject; the last check expects only one message in all from
		// these mails.
		Deliver("1.other", "Other", Convert.ToBase64String(b, Base64FormattingOptions.InsertLineBreaks));
		Deliver("2.grid", "PageBoxGrid", Convert.ToBase64String(b, Base64FormattingOptions.InsertLineBreaks));
		byte[] refused=GridTests.Serialize(new DatagramWrapper[] { new DatagramWrapper(new System.Collections.ArrayList(), 2, grid.ge.gridNb) });
		Deliver("3.refused", "PageBoxGrid", Convert.ToBase64String(refused, Base64FormattingOptions.InsertLineBreaks));
		POPListener listener=new POPListener("127.0.0.1", "grid", "secret", new Log(Path.GetTempFileName()), 0.01, grid);
		GridTests.Start(new ThreadStart(listener.ThreadRun));
		SMTPMessage msg=null;
		Assert.True(GridTests.Until(() => (msg=listener.Receive(grid.ge.gridNb))!=null));
		listener.stop();
		Assert.Equal("by mail", msg.o);
		Assert.Equal("peer@localhost", msg.mailAddress);
		Assert.Equal(2, msg.gridNb);
		// The Add command earlier in the same mail registered the peer, so its origin index is 0.
		Assert.Equal(0, grid.GetOriginFromMail("peer@localhost", 2));
		Assert.True(GridTests.Until(() => Mails()==0));
		Assert.Null(listener.Receive(grid.ge.gridNb));
	}

	[Fact]
	public void POPListenerLogsRefusedLoginsAndConnections()
	{
		Grid grid=new Grid("127.0.0.1", 9341, "grid@localhost", null, null);
		Log refused=new Log(Path.GetTempFileName());
		POPListener listener=new POPListener("127.0.0.1", "grid", "wrong", refused, 1, grid);
		GridTests.Start(new ThreadStart(listener.ThreadRun));
		Log unreachable=new Log(Path.GetTempFileName());
		POPListener nowhere=new POPListener("127.0.0.2", "grid", "secret", unreachable, 1, grid);
		GridTests.Start(new ThreadStart(nowhere.ThreadRun));
		// With a wrong password, the server's -ERR reply ends up in the log.
		Assert.True(GridTests.Until(() => LogText(refused).Contains("POPListener.Connect -ERR")));
		Assert.True(GridTests.Until(() => LogText(unreachable).Contains("POPListener.Connect unable to connect to 127.0.0.2")));
		listener.stop();
		nowhere.stop();
	}
}
