using System;
using CommonControl;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace Tests
{
    [TestClass]
    public class CommonControlsTests
    {
        /// <summary>
        /// DateEditor reads what is typed into a date box: with dots, without them, with a
        /// two-digit year; empty text and non-dates give no date.
        /// </summary>
        [TestMethod]
        public void DateEditorReadsTypedDates()
        {
            string format = Utils.DateFormatOf(null);
            Assert.AreEqual("dd.MM.yyyy", format);
            Assert.AreEqual(new DateTime(2026, 12, 13), Utils.ParseDate("13.12.2026", format));
            Assert.AreEqual(new DateTime(2026, 12, 13), Utils.ParseDate(" 13122026 ", format));
            Assert.AreEqual(new DateTime(2026, 2, 1), Utils.ParseDate("1.2.26", format));
            Assert.IsNull(Utils.ParseDate("", format));
            Assert.IsNull(Utils.ParseDate("32.01.2024", format));
            Assert.IsNull(Utils.ParseDate("abc", format));
        }

        /// <summary>
        /// A time mask ("00:00" or "HH:mm") makes the box edit a time of day; other masks keep
        /// the date form.
        /// </summary>
        [TestMethod]
        public void DateEditorTimeMask()
        {
            Assert.AreEqual("HH:mm", Utils.DateFormatOf("00:00"));
            Assert.AreEqual("HH:mm", Utils.DateFormatOf("HH:mm"));
            Assert.AreEqual("dd.MM.yyyy", Utils.DateFormatOf("T.M.yyyy"));
            Assert.AreEqual(new TimeSpan(12, 30, 0), Utils.ParseDate("12:30", "HH:mm").Value.TimeOfDay);
            Assert.AreEqual(new TimeSpan(7, 5, 0), Utils.ParseDate("0705", "HH:mm").Value.TimeOfDay);
            Assert.IsNull(Utils.ParseDate("25:00", "HH:mm"));
        }
    }
}
