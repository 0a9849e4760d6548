using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Sector.Core
{
	/// <summary>
	/// When box texts (SaveObject.StringValue) are rebuilt after changes. Without Install each change
	/// rebuilds at once. Installed with a dispatcher's post (the program posts to its UI dispatcher
	/// at Background priority), changes only mark the object pending and one posted Flush rebuilds all
	/// of them. Inside BeginBatch changes wait for the end of the outermost batch. Reading StringValue
	/// rebuilds a pending object at once, so the later Flush skips it.
	/// </summary>
	public static class StringValueRecalcScheduler
	{
		private static readonly object fLock = new object();
		private static readonly List<SaveObject> fPending = new List<SaveObject>();
		private static readonly HashSet<SaveObject> fPendingSet = new HashSet<SaveObject>();
		private static Action<Action> fPost;
		private static bool fFlushPosted;
		private static int fBatchDepth;

		/// <summary>
		/// Defers the rebuilds: post runs an action later (on the UI thread).
		/// </summary>
		public static void Install(Action<Action> post)
		{
			lock (fLock)
			{
				fPost = post;
			}
		}

		/// <summary>
		/// Back to rebuilding at once; what is pending is rebuilt now.
		/// </summary>
		public static void Uninstall()
		{
			lock (fLock)
			{
				fPost = null;
				fFlushPosted = false;
			}
			Flush();
		}

		/// <summary>
		/// Changes until the returned object is disposed are rebuilt together at the end of the
		/// outermost batch.
		/// </summary>
		public static IDisposable BeginBatch()
		{
			lock (fLock)
			{
				fBatchDepth++;
			}
			return new Batch();
		}

		/// <summary>
		/// The object changed: rebuild it now, or mark it pending (posting one Flush for all).
		/// </summary>
		internal static void Schedule(SaveObject obj)
		{
			Action<Action> post = null;
			lock (fLock)
			{
				if (fPost == null && fBatchDepth == 0)
				{
					post = null;
				}
				else
				{
					if (fPendingSet.Add(obj))
					{
						fPending.Add(obj);
					}
					if (fBatchDepth == 0 && !fFlushPosted)
					{
						fFlushPosted = true;
						post = fPost;
					}
					else
					{
						return;
					}
				}
			}
			if (post == null)
			{
				obj.ReCalcStringValue();
			}
			else
			{
				post(Flush);
			}
		}

		/// <summary>
		/// True (and no longer pending) when the object waited for a rebuild.
		/// </summary>
		internal static bool TakePending(SaveObject obj)
		{
			lock (fLock)
			{
				if (!fPendingSet.Remove(obj))
				{
					return false;
				}
				fPending.Remove(obj);
				return true;
			}
		}

		/// <summary>
		/// Rebuilds every pending object; one that fails does not stop the others.
		/// </summary>
		public static void Flush()
		{
			List<SaveObject> pending;
			lock (fLock)
			{
				fFlushPosted = false;
				pending = new List<SaveObject>(fPending);
				fPending.Clear();
				fPendingSet.Clear();
			}
			foreach (SaveObject obj in pending)
			{
				try
				{
					obj.ReCalcStringValue();
				}
				catch (Exception e)
				{
					Trace.WriteLine("ReCalcStringValue " + obj.GetType().Name + ": " + e);
				}
			}
		}

		private sealed class Batch : IDisposable
		{
			private bool fDisposed;

			public void Dispose()
			{
				if (fDisposed)
				{
					return;
				}
				fDisposed = true;
				bool flush;
				lock (fLock)
				{
					fBatchDepth--;
					flush = fBatchDepth == 0;
				}
				if (flush)
				{
					Flush();
				}
			}
		}
	}
}
