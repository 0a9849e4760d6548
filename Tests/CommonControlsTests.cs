using System;
using BrokerDataClasses;
using BrokerDataClasses.Spr;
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

        /// <summary>
        /// eDeclarant_ex puts a participant into the foreign persons directory and takes one from
        /// it: names, kind of person, numbers and address go both ways, and the address is copied,
        /// not shared.
        /// </summary>
        [TestMethod]
        public void DeclarantToAndFromForeignPersons()
        {
            Declarant declarant = new Declarant { OrganizationName = "ООО Альфа", ShortName = "Альфа", IsOrganization = false };
            declarant.ITN.BIN = "123456789012";
            declarant.Address.Country.Code = "RU";
            declarant.Address.City = "Москва";
            declarant.Address.Contacts.ContactPhonesStr = "+7 495 000";

            sprForeignPersonsRec rec = new sprForeignPersonsRec();
            rec.Assign(declarant);
            Assert.AreEqual("ООО Альфа", rec.Name);
            Assert.AreEqual("Альфа", rec.KrName);
            Assert.IsTrue(rec.IsFiz);
            Assert.AreEqual("123456789012", rec.BIN);
            Assert.AreEqual("Москва", rec.Address.City);

            Declarant back = new Declarant();
            back.Assign(rec);
            Assert.AreEqual("ООО Альфа", back.OrganizationName);
            Assert.IsFalse(back.IsOrganization);
            Assert.AreEqual("123456789012", back.ITN.BIN);
            Assert.AreEqual("RU", back.Address.Country.Code);
            Assert.AreEqual("+7 495 000", back.Address.Contacts.ContactPhonesStr);
            Assert.AreNotSame(rec.Address.Country, back.Address.Country);
        }
}
}
