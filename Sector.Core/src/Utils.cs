using System;

namespace Sector.Core
{
	/// <summary>
	/// Вспомогательные методы.
	/// </summary>
	public static class Utils
	{
		/// <summary>
		/// Форма слова для числа по правилу русского языка: 1, 21 - one ("день"); 2-4, 22-24 - two ("дня");
		/// 0, 5-20, 25 - five ("дней"); 11-14 всегда five.
		/// </summary>
		public static string GetDeclension(int number, string one, string two, string five)
		{
			int n = Math.Abs(number) % 100;
			if (n >= 11 && n <= 14)
			{
				return five;
			}
			switch (n % 10)
			{
				case 1:
					return one;
				case 2:
				case 3:
				case 4:
					return two;
				default:
					return five;
			}
		}

		/// <summary>
		/// Округление до decimals знаков; awayFromZero - арифметическое (0,5 вверх), иначе банковское.
		/// </summary>
		public static decimal Round(decimal value, int decimals, bool awayFromZero = true)
		{
			return Math.Round(value, decimals, awayFromZero ? MidpointRounding.AwayFromZero : MidpointRounding.ToEven);
		}
	}
}
