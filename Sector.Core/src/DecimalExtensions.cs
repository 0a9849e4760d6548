namespace Sector.Core
{
	/// <summary>
	/// Расширения для сумм.
	/// </summary>
	public static partial class DecimalExtensions
	{
		/// <summary>
		/// То же число без хвостовых нулей дробной части (12.500 -> 12.5).
		/// </summary>
		public static decimal Normalize(this decimal value)
		{
			return value / 1.000000000000000000000000000000000m;
		}
	}
}
