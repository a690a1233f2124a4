/*
 * Tests the static Heap store, TransactionCoordinator's two-phase commit and rollback, and
 * CallbackCoordinator's notification, using Sub, a subscriber that records each call and can
 * refuse or throw. Subscribers stay registered in the coordinators from one call to the next, so
 * each test uses its own session ids.
 */
using System;
using System.Collections;
using System.Web;
using PageBoxGrid;
using Xunit;

public class CoordinatorTests
{
	// Records each call in a shared log; Prepare answers as it is told.
	class Sub : Transaction, Callback
	{
		/// <summary>
		/// Shared by all subscribers of a test, so the list shows the order of calls across them.
		/// </summary>
		public ArrayList calls;
		public string name;
		public bool prepareOk=true;
		public bool throws=false;
		public Sub(ArrayList calls, string name) { this.calls=calls; this.name=name; }

		/// <summary>
		/// Logs "step name" before anything else, so a throwing call still shows up; a refusal puts
		/// its text in resp.
		/// </summary>
		bool Step(string step, ref object resp, bool ok) {
			calls.Add(step+" "+name);
			if(throws)
				throw new InvalidOperationException(name);
			if(!ok)
				resp="refused by "+name;
			return ok;
		}
		public bool Prepare(string sourceID, object req, ref object resp, HttpRequest request) { return Step("Prepare", ref resp, prepareOk); }
		public bool Commit(string sourceID, object req, ref object resp, HttpRequest request) { return Step("Commit", ref resp, true); }
		public bool Rollback(string sourceID, object req, ref object resp, HttpRequest request) { return Step("Rollback", ref resp, true); }
		/// <summary>
		/// Notify answers with prepareOk, so one flag makes a subscriber refuse both Prepare and
		/// Notify.
		/// </summary>
		public bool Notify(string sourceID, object req, ref object resp, HttpRequest request) { return Step("Notify", ref resp, prepareOk); }
	}

	[Fact]
	public void HeapKeepsValuesPerSourceAndSession()
	{
		// Entries are keyed by source and session together: the same session under another source
		// is a separate value, and a second Put replaces the first.
		Heap.Put("src", "heap1", "a");
		Heap.Put("other", "heap1", "b");
		Heap.Put("src", "heap2", "c");
		Heap.Put("src", "heap1", "a2");
		Assert.Equal("a2", Heap.Get("src", "heap1"));
		Assert.Equal("c", Heap.Get("src", "heap2"));
		Heap.Remove("src", "heap1");
		Assert.Null(Heap.Get("src", "heap1"));
		Assert.Equal("b", Heap.Get("other", "heap1"));
		Heap.Remove("other", "heap1");
		Assert.Null(Heap.Get("other", "heap1"));
		// A removed key can be put again.
		Heap.Put("src", "heap1", "d");
		Assert.Equal("d", Heap.Get("src", "heap1"));
	}

	[Fact]
	public void CommitPreparesAllBeforeCommittingAny()
	{
		ArrayList calls=new ArrayList();
		TransactionCoordinator.Subscribe("commit", "tc1", "A", new Sub(calls, "A"), 0);
		TransactionCoordinator.Subscribe("commit", "tc1", "B", new Sub(calls, "B"), 0);
		Hashtable resp=new Hashtable();
		// Commit must call Prepare on both subscribers before Commit on either, four calls in all.
		Assert.True(TransactionCoordinator.Commit("commit", "tc1", null, ref resp, null));
		Assert.Equal(4, calls.Count);
		Assert.StartsWith("Prepare", (string) calls[0]);
		Assert.StartsWith("Prepare", (string) calls[1]);
		Assert.StartsWith("Commit", (string) calls[2]);
		Assert.StartsWith("Commit", (string) calls[3]);
		// A session with no subscribers commits and returns true.
		Assert.True(TransactionCoordinator.Commit("commit", "unknown session", null, ref resp, null));
	}

	[Fact]
	public void ExpiredSubscriberIsNeitherPreparedNorCommitted()
	{
		ArrayList calls=new ArrayList();
		// With 1 as the last argument the subscriber lapses, so after the 1.1 s sleep the second
		// Commit adds no calls and still returns true.
		TransactionCoordinator.Subscribe("commit", "tc5", "A", new Sub(calls, "A"), 1);
		Hashtable resp=new Hashtable();
		Assert.True(TransactionCoordinator.Commit("commit", "tc5", null, ref resp, null));
		System.Threading.Thread.Sleep(1100);
		Assert.True(TransactionCoordinator.Commit("commit", "tc5", null, ref resp, null));
		Assert.Equal(new ArrayList(new string[] { "Prepare A", "Commit A" }), calls);
	}

	[Fact]
	public void FailedOrThrowingPrepareStopsTheCommit()
	{
		ArrayList calls=new ArrayList();
		Sub refusing=new Sub(calls, "A");
		refusing.prepareOk=false;
		TransactionCoordinator.Subscribe("commit", "tc2", "A", refusing, 0);
		Hashtable resp=new Hashtable();
		Assert.False(TransactionCoordinator.Commit("commit", "tc2", null, ref resp, null));
		// resp is keyed by subscriber id and holds the refusal text.
		Assert.Equal("refused by A", resp["A"]);

		Sub throwing=new Sub(calls, "B");
		throwing.throws=true;
		TransactionCoordinator.Subscribe("commit", "tc3", "B", throwing, 0);
		resp=new Hashtable();
		Assert.False(TransactionCoordinator.Commit("commit", "tc3", null, ref resp, null));
		// A throwing Prepare leaves the exception object itself in resp.
		Assert.IsType<InvalidOperationException>(resp["B"]);
		// Neither failed Prepare is followed by a Commit.
		Assert.False(calls.Contains("Commit A"));
		Assert.False(calls.Contains("Commit B"));
	}

	[Fact]
	public void RollbackCallsEverySubscriber()
	{
		ArrayList calls=new ArrayList();
		TransactionCoordinator.Subscribe("commit", "tc4", "A", new Sub(calls, "A"), 0);
		Sub throwing=new Sub(calls, "B");
		throwing.throws=true;
		TransactionCoordinator.Subscribe("commit", "tc4", "B", throwing, 0);
		Hashtable resp=new Hashtable();
		// Rollback returns false because B throws, yet it still calls every subscriber.
		Assert.False(TransactionCoordinator.Rollback("commit", "tc4", null, ref resp, null));
		Assert.True(calls.Contains("Rollback A"));
		Assert.True(calls.Contains("Rollback B"));
		Assert.IsType<InvalidOperationException>(resp["B"]);
	}

	[Fact]
	public void NotifyCallsEachSubscriberAndReportsFailures()
	{
		ArrayList calls=new ArrayList();
		CallbackCoordinator.Subscribe("src", "cb1", "A", new Sub(calls, "A"));
		CallbackCoordinator.Subscribe("src", "cb1", "B", new Sub(calls, "B"));
		Hashtable resp=new Hashtable();
		Assert.True(CallbackCoordinator.Notify("src", "cb1", null, ref resp, null));
		// One Notify call for each of A and B.
		Assert.Equal(2, calls.Count);

		Sub refusing=new Sub(calls, "C");
		refusing.prepareOk=false;
		CallbackCoordinator.Subscribe("src", "cb1", "C", refusing);
		Assert.False(CallbackCoordinator.Notify("src", "cb1", null, ref resp, null));
		Assert.Equal("refused by C", resp["C"]);

		Sub throwing=new Sub(calls, "D");
		throwing.throws=true;
		CallbackCoordinator.Subscribe("src", "cb2", "D", throwing);
		// Sessions are notified apart: cb2 holds only the throwing D.
		Assert.False(CallbackCoordinator.Notify("src", "cb2", null, ref resp, null));
		Assert.IsType<InvalidOperationException>(resp["D"]);

		// Unknown sessions and unknown sources both count as success.
		Assert.True(CallbackCoordinator.Notify("src", "unknown session", null, ref resp, null));
		Assert.True(CallbackCoordinator.Notify("unknown source", "cb1", null, ref resp, null));
	}
}
