/*
 * Outcome of RunService: a success flag and, on failure, an error text; both factories leave
 * ErrorCode at zero.
 */
namespace Sector.Account.Clients
{
	public class RunResult
	{
		public bool IsSuccsess { get; set; }
		public int ErrorCode { get; set; }
		public string ErrorStr { get; set; }

		public static RunResult Fail(string errorStr) => new RunResult() {IsSuccsess = false, ErrorStr = errorStr};

		public static RunResult OK() => new RunResult() {IsSuccsess = true};
	}
}
