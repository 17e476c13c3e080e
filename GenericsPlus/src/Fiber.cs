using System;
using System.Collections.Generic;
using System.Threading;

namespace GenericsPlus
{
	/// <summary>
	/// Coroutine on a thread-pool thread, handed off through a pair of per-thread AutoResetEvents.
	/// </summary>
	public class Fiber
	{
		private Thread thread;
		/// <summary>
		/// Keyed by worker thread so the static yield can find the events of the fiber it runs on.
		/// </summary>
		private static Dictionary<Thread, AutoResetEvent> master_event_dic = new Dictionary<Thread, AutoResetEvent>();
		private static Dictionary<Thread, AutoResetEvent> slave_event_dic = new Dictionary<Thread, AutoResetEvent>();
		private static AutoResetEvent start_event = new AutoResetEvent(false);
		AutoResetEvent master_event;
		AutoResetEvent slave_event;
		/// <summary>
		/// Set once the action has returned, when the pool thread may already run other work.
		/// </summary>
		private volatile bool finished;
		
		public Fiber(Action action, String name)
		{
			// One construction at a time, so each worker's Set releases its own constructor.
			lock (start_event)
			{
				ThreadPool.QueueUserWorkItem(start_task, action);
				// Blocks until the worker has registered its events, so resume never sees them unset.
				start_event.WaitOne();
			}
		}

		public void start_task(object action)
		{
			thread = Thread.CurrentThread;
			// Pool threads are reused, so an existing event pair for this thread is taken over
			// instead of replaced, cleared of any signal left by a fiber aborted on it.
			if (!master_event_dic.ContainsKey(thread))
			{
				master_event = new AutoResetEvent(false);
				master_event_dic[thread] = master_event;
				slave_event = new AutoResetEvent(false);
				slave_event_dic[thread] = slave_event;
			}
			else
			{
				master_event = master_event_dic[thread];
				slave_event = slave_event_dic[thread];
				master_event.Reset();
				slave_event.Reset();
			}
			start_event.Set();
	
			// The action does not run until the first resume sets this event.
			slave_event_dic[Thread.CurrentThread].WaitOne(); // wait for next resume

			(action as Action)();
			finished = true;

			// Wakes the resumer one last time after the action returns.
			terminate();
    }



    private static void terminate()
    {
        // notify master thread to rejoin
        master_event_dic[Thread.CurrentThread].Set();
    }

    /// <summary>
    /// Must be called from inside the fiber's action; it looks up the current thread's events.
    /// </summary>
    public static void yield()
    {
		// suspend slave and continue master
		master_event_dic[Thread.CurrentThread].Set();
		// block slave until master sets slave event again
		slave_event_dic[Thread.CurrentThread].WaitOne();
    }

    /// <summary>
    /// Returns only once the fiber has yielded or finished; a finished fiber returns at once.
    /// </summary>
    public void resume()
    {
      if (finished) return;
      if (HasFlag(thread.ThreadState, ThreadState.Unstarted))
      {
        thread.Start();
        // block master until slave fires master event
        master_event.WaitOne();
      }
      else
      {
        slave_event.Set();
        // block master until slave fires event again or terminates
        master_event.WaitOne();
      }
    }

    private static bool HasFlag(ThreadState flagged, ThreadState flag) {
      return (flagged & flag) != 0;
    }

    public ThreadState State
    {
      get { return thread.ThreadState; }
    }

    public void abort()
    {
      // The pool thread of a finished fiber runs other work, which is left alone.
      if (finished) return;
      if(HasFlag(thread.ThreadState,ThreadState.Unstarted)) thread.Start();
      else slave_event.Set(); // Resume the slave thread
      // Gives the resumed thread a moment to run before the abort check.
      Thread.Sleep(1);
      if(!finished) thread.Abort(); //Abort the thread
    }
  }
}
