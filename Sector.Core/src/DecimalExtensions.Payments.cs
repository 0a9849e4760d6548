namespace Sector.Core
{
	public static partial class DecimalExtensions
	{
		/// <summary>
		/// Число, округлённое до decimals знаков (половина - от нуля).
		/// </summary>
		public static decimal Round(this decimal value, int decimals)
		{
			return Utils.Round(value, decimals);
		}
	}
}
