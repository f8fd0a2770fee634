using System.Collections;
using System.Threading;

namespace Minerex.Financial.Core.Logging.Common
{
	/// <summary>
	///   This is a queue class with a maximum size.  If an object is
	///   posted while the queue is full, it is dropped and counted.
	///   When the next object is dequeued, the number of objects dropped
	///   since the previous dequeue is reported as the last gap count.
	///</summary>
	public class GapDetectQueue
	{
		#region Private data members
		private Queue _queue = null;
		private int _maxQueueSize;
		private object _pulseObject = null;
		private int _numEnqueueFails         = 0;
		private int _previousEnqueueFails    = 0;
		private int _lastGapCount            = 0;
		#endregion

		#region Accessors

		public int NumEnqueueFails
		{
			get 
			{
				return _numEnqueueFails;
			}
		}
		public int LastGapCount
		{
			get 
			{
				return _lastGapCount;
			}
		}
		/// <summary>
		/// Clears the total and the baseline together; otherwise the next gap would be worked out
		/// against a stale baseline.
		/// </summary>
		internal void ResetGapStats()
		{
			lock (this)
			{
				_numEnqueueFails      = 0;
				_previousEnqueueFails = 0;
				_lastGapCount         = 0;
			}
		}//ResetGapStats

		public int Count
		{
			get
			{
				int retVal;
				lock (this)
				{
					retVal = _queue.Count;
				}
				return retVal;
			}
		}//Count

		public object PulseObject
		{
			get
			{
				return _pulseObject;
			}
		}

		#endregion

		#region c'tor

		public GapDetectQueue(int maxQueueSize) :
			this(maxQueueSize, null)
		{
		}//constructor

		public GapDetectQueue(int maxQueueSize, object pulseObject)
		{
			// If the user has requested a larger queue than no one has the 
			// memory for, just tell the queue we want essentially an unlimited one.
			if (maxQueueSize != int.MaxValue)
			{
				_queue = new Queue(maxQueueSize);
			}
			else
			{
				_queue = new Queue();
			}
			_maxQueueSize = maxQueueSize;
			_pulseObject = pulseObject;
		}//constructor

		#endregion

		#region Public methods

		public object Peek()
		{
			object retObj;
			lock (this)
			{
				if (_queue.Count == 0)
				{
					retObj = null;
				}
				else
				{
					retObj = _queue.Peek();
				}
			}
			return retObj;
		}//Peek

		public void Enqueue(object obj)
		{
			// Null is ignored and not counted as a drop, because Dequeue and Peek use null to mean
			// empty.
			if (null == obj)
				return;
			lock (this)
			{
				// If over maximum queue length, drop it
				if (_queue.Count >= _maxQueueSize)
				{
					_numEnqueueFails++;
					return;
				}
				_queue.Enqueue(obj);	
			}
			// The pulse happens outside the queue lock so that waiters on the pulse object are
			// never woken while this queue is still held.
			if (null != _pulseObject)
			{
				lock (_pulseObject)
				{
					Monitor.PulseAll(_pulseObject);
				}
			}
		}//Enqueue

		public object Dequeue()
		{
			object retObj;
			lock(this)
			{
				if (_queue.Count == 0)
				{
					retObj = null;
				}
				else
				{
					retObj = _queue.Dequeue();
					// The gap counts only drops since the previous successful Dequeue; for
					// example, 7 total fails after a previous 4 gives a gap of 3, and the baseline
					// then moves to 7.
					if (_numEnqueueFails != _previousEnqueueFails)
					{
						_lastGapCount            
							= _numEnqueueFails - _previousEnqueueFails;
						_previousEnqueueFails    = _numEnqueueFails;
					}
					else
					{
						// No new drops since the last Dequeue, so the gap reported with this item
						// is zero.
						_lastGapCount            = 0;
					}
				}
			}//lock
			return retObj;
		}//Dequeue

		#endregion
	}//class GapDetectQueue
}
