using System;

using BrokerDataClasses.Extensions;

using DocumentsTest.MIBETO;

using FluentAssertions;

using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace DocumentsTest.MIBETO
{

	/// <summary>
	/// תרחישי בדיקה עבור <see cref="BrokerDataClasses.Extensions.DateTimeExtension"/>.
	/// </summary>
	[TestClass]
	public class DateTimeExtensionTests
	{
		/// <summary>
		/// ודא שתאריכי גבול נכללים בטווח.
		/// </summary>
		[TestMethod]
		public void IsBetween_IncludesBothBounds()
		{
			var begin = new DateTime(2026, 1, 1);
			var end = new DateTime(2026, 1, 31);

			// Both bounds count by default.
			Assert.IsTrue(begin.IsBetween(begin, end));
			Assert.IsTrue(end.IsBetween(begin, end));
			Assert.IsTrue(new DateTime(2026, 1, 15).IsBetween(begin, end));
		}

		/// <summary>
		/// ודא שתאריכים מחוץ לטווח מחזירים false.
		/// </summary>
		[TestMethod]
		public void IsBetween_ReturnsFalse_WhenOutsideRange()
		{
			var begin = new DateTime(2026, 1, 1);
			var end = new DateTime(2026, 1, 31);

			Assert.IsFalse(new DateTime(2025, 12, 31).IsBetween(begin, end));
			Assert.IsFalse(new DateTime(2026, 2, 1).IsBetween(begin, end));
		}

		/// <summary>
		/// ודא שניתן להחריג את תאריך ההתחלה דרך includeBeginDate.
		/// </summary>
		[TestMethod]
		public void IsBetween_CanExcludeStartBoundary()
		{
			var begin = new DateTime(2026, 1, 1);
			var end = new DateTime(2026, 1, 31);

			// With includeBeginDate false the start itself fails, but the next day (61) passes, so
			// only the exact boundary is dropped.
			Assert.IsFalse(begin.IsBetween(begin, end, includeBeginDate: false));
			Assert.IsTrue(new DateTime(2026, 1, 2).IsBetween(begin, end, includeBeginDate: false));
		}

		/// <summary>
		/// ודא שניתן להחריג את תאריך הסיום דרך includeEndDate.
		/// </summary>
		[TestMethod]
		public void IsBetween_CanExcludeEndBoundary()
		{
			var begin = new DateTime(2026, 1, 1);
			var end = new DateTime(2026, 1, 31);

			// Likewise includeEndDate false drops only the end date; 30 January still passes.
			Assert.IsFalse(end.IsBetween(begin, end, includeEndDate: false));
			Assert.IsTrue(new DateTime(2026, 1, 30).IsBetween(begin, end, includeEndDate: false));
		}

		/// <summary>
		/// ודא שהמתודה מסדרת טווח הפוך (start גדול מ-end).
		/// </summary>
		[TestMethod]
		public void IsBetween_SwapsRange_WhenStartIsGreaterThanEnd()
		{
			var begin = new DateTime(2026, 2, 1);
			var end = new DateTime(2026, 1, 1);

			// The bounds are passed reversed, so a true result here shows the range is ordered
			// before comparing: 15 January lies between 1 January and 1 February.
			Assert.IsTrue(new DateTime(2026, 1, 15).IsBetween(begin, end));
			Assert.IsFalse(new DateTime(2025, 12, 31).IsBetween(begin, end));
		}

		/// <summary>
		/// ודא ש-null בגבול הסיום נחשב טווח "פתוח" מימין.
		/// </summary>
		[TestMethod]
		public void IsBetween_TreatsNullEnd_AsOpenRightBoundary()
		{
			var begin = new DateTime(2026, 1, 1);

			// A null end leaves the range unbounded above, so a date decades later still counts,
			// while a date before the start still fails.
			Assert.IsTrue(new DateTime(2099, 1, 1).IsBetween(begin, null));
			Assert.IsFalse(new DateTime(2025, 12, 31).IsBetween(begin, null));
		}

		/// <summary>
		/// ודא שנזרקת חריגה כאשר end הוא DateTime.MinValue.
		/// </summary>
		[TestMethod]
		public void IsBetween_Throws_WhenEndIsDateTimeMinValue()
		{
			var begin = new DateTime(2026, 1, 1);
            var value = new DateTime(2026, 1, 15);

			// DateTime.MinValue as the end is not treated like a null end; IsBetween is expected
			// to reject it with ArgumentOutOfRangeException instead of returning a result.
			Assert.ThrowsException<ArgumentOutOfRangeException>(() =>
				value.IsBetween(begin, DateTime.MinValue));
		}
	}
}
