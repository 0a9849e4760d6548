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

		/// <summary>
		/// Число, округлённое до decimals знаков, без хвостовых нулей дробной части (0.12500, 3 -> 0.125).
		/// </summary>
		public static decimal Normalize(this decimal value, int decimals)
		{
			return Utils.Round(value, decimals).Normalize();
		}
	}
}
