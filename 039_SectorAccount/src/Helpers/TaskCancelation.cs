/*
 * Runs func on a task and returns true only if it yields "OK" within one second. On timeout it
 * cancels the token, which cannot stop a func already running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Sector.Account.Helpers
{
	class TaskCancelation
	{
		public static bool Test(Func<string> func)
		{
			var token = new CancellationTokenSource();
			
			var task = Task<string>.Factory.StartNew(func, token.Token);
			
			var tasks = new Task[] { task };
			if (Task.WaitAny(tasks, TimeSpan.FromSeconds(1)) != -1)
			{
			    return (task.Result == "OK");
			}
			else
			{
			    token.Cancel();
			    return false;
			}
		}
	}
}
