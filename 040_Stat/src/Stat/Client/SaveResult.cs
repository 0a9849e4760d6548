/*
 * Outcome of a save: a success flag plus error text.
 */
namespace Stat.Client
{
	public class SaveResult
	{
		public bool IsSuccess { get; set; }
		public string ErrorStr { get; set; }
	}
}
