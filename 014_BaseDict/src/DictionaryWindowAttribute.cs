/*
 * Class-level window size hints, defaulting to 660 by 440 and not maximized.
 */
using System;
using System.Windows;

namespace BaseDict
{
	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = true)]
	public class DictionaryWindowAttribute : Attribute
	{
		public double Width;

		public double Height;

		public bool Maximized;

		public DictionaryWindowAttribute()
		{
			Width = 660.0;
			Height = 440.0;
			Maximized = false;
		}
	}
}
