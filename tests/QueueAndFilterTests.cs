/*
 * Tests GapDetectQueue, a bounded queue that counts rejected items and reports, on each dequeue,
 * how many were dropped since the dequeue before it. Also tests the XML and exact-match flag of
 * PropValFilter and the one-to-nine range of MaxHistoryCount.
 */
using System.Threading;
using Minerex.Financial.Core.Logging.Common;
using Xunit;

public class GapDetectQueueTests
{
	[Fact]
	public void FullQueueDropsAndDequeueReportsGapSincePreviousDequeue()
	{
		// Capacity 2, so the third and fourth items are dropped and counted.
		GapDetectQueue queue = new GapDetectQueue(2);
		queue.Enqueue("a");
		queue.Enqueue("b");
		queue.Enqueue("dropped1");
		queue.Enqueue("dropped2");
		Assert.Equal(2, queue.Count);
		Assert.Equal(2, queue.NumEnqueueFails);

		Assert.Equal("a", queue.Dequeue());
		// The first dequeue reports the two drops. After c is added and dropped3 is rejected, the
		// next dequeue reports 1, then 0. An empty queue gives null, and NumEnqueueFails keeps the
		// total of 3 across dequeues.
		Assert.Equal(2, queue.LastGapCount);
		queue.Enqueue("c");
		queue.Enqueue("dropped3");
		Assert.Equal("b", queue.Dequeue());
		Assert.Equal(1, queue.LastGapCount);
		Assert.Equal("c", queue.Dequeue());
		Assert.Equal(0, queue.LastGapCount);
		Assert.Null(queue.Dequeue());
		Assert.Equal(3, queue.NumEnqueueFails);
	}

	[Fact]
	public void EnqueueWakesWaiterOnPulseObject()
	{
		object pulse = new object();
		GapDetectQueue queue = new GapDetectQueue(10, pulse);
		object received = null;
		Thread producer;
		// The lock is taken before the producer starts, so the producer can only pulse while this
		// thread waits inside Monitor.Wait, which releases the lock.
		lock(pulse)
		{
			producer = new Thread(() => { queue.Enqueue("item"); });
			producer.Start();
			if(Monitor.Wait(pulse, 5000))
				received = queue.Dequeue();
		}
		producer.Join();
		Assert.Equal("item", received);
	}
}

public class PropValFilterTests
{
	[Fact]
	public void ToXmlGivesSameXmlEachCall()
	{
		PropValFilter filter = new PropValFilter("P", "V", PropValFilter.ContainsMatchText);
		string expected = "<PropertyFilter><property>P</property><value valueToMatch=\"V\" matchType=\"Contains\" /></PropertyFilter>";
		Assert.Equal(expected, filter.ToXml());
		// A second call must give the same text, not text added onto the first result.
		Assert.Equal(expected, filter.ToXml());
	}

	[Fact]
	public void IsExactMatchOnlyForExactMatchText()
	{
		Assert.True(new PropValFilter("P", "V", PropValFilter.ExactMatchText).IsExactMatch);
		Assert.False(new PropValFilter("P", "V", PropValFilter.ContainsMatchText).IsExactMatch);
	}
}

public class CatagoriesTests
{
	[Fact]
	public void MaxHistoryCountStaysInOneToNine()
	{
		Catagories.TDLSGlobalSelections selections = new Catagories.TDLSGlobalSelections();
		// Defaults to 4, and values set outside the range clamp to 9 or 1.
		Assert.Equal(4, selections.MaxHistoryCount);
		selections.MaxHistoryCount = 15;
		Assert.Equal(9, selections.MaxHistoryCount);
		selections.MaxHistoryCount = 0;
		Assert.Equal(1, selections.MaxHistoryCount);
		selections.MaxHistoryCount = 5;
		Assert.Equal(5, selections.MaxHistoryCount);
	}
}
