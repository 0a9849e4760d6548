/*
 * Turns an act stored as XML into export documents. LoadAct wraps the parsed ActDoc in ActLoad,
 * whose non-empty services and totals feed both the invoice builder and the AWP builder; invoice
 * versions 1 and 2 share one method, and version 2 appends extra elements. Each builder can run
 * Check first, then builds an XElement tree with invariant-culture numbers and dd.MM.yyyy dates,
 * and ToStream serialises it into a rewound UTF-8 MemoryStream. The WriteXML methods pass check as
 * true, so invalid data throws before the save dialog opens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.Win32;

namespace BrokerDataClasses.CashBlock
{
    /// <summary>
    /// Выгрузка акта в XML: счёт-фактура для ЭСФ (версии 1 и 2) и акт выполненных работ (АВР).
    /// Акт читается из XMLProperties, обёрнутого в Root. Разметка — упрощённая: счёт-фактура,
    /// продавец, покупатель, условия поставки, услуги и итоги; версия 2 добавляет форму оплаты и
    /// коды ГСВС услуг.
    /// </summary>
    public class ImportSFtoXML
    {
        public ActLoad LoadAct(string xml)
        {
            return new ActLoad(ActDoc.FromRootXml(xml));
        }

        /// <summary>
        /// Форма оплаты ЭСФ: «Наличный расчет» — CASH, всё прочее (и пусто) — NON_CASH.
        /// </summary>
        public static string MapPaymentForm(string contractPaymentType)
        {
            return contractPaymentType == "Наличный расчет" ? "CASH" : "NON_CASH";
        }

        /// <summary>
        /// Есть ли в строке кириллица (в ИИК её быть не должно).
        /// </summary>
        public static bool Rus_Char_Found(string text)
        {
            // The range А..я covers the contiguous Cyrillic capitals and small letters, but Ё and
            // ё lie outside that block, so they are tested separately.
            return text != null && text.Any(c => (c >= 'А' && c <= 'я') || c == 'Ё' || c == 'ё');
        }

        public bool WriteXML(ActLoad act)
        {
            // Check runs inside the stream builder, so missing details throw before the dialog
            // appears; the suggested file name is a prefix plus the act's number.
            return WriteToFile(GetESF_Stream(act, true), "ESF_" + act.Act.GetNumID());
        }

        public bool WriteXML_V2(ActLoad act)
        {
            return WriteToFile(GetESF_V2_Stream(act, true), "ESF2_" + act.Act.GetNumID());
        }

        public bool WriteXML_AWP(ActLoad act)
        {
            return WriteToFile(GetAwpStream(act, true), "AWP_" + act.Act.GetNumID());
        }

        public Stream GetESF_Stream(ActLoad act, bool check)
        {
            return ToStream(Invoice(act, check, 1));
        }

        public Stream GetESF_V2_Stream(ActLoad act, bool check)
        {
            return ToStream(Invoice(act, check, 2));
        }

        /// <summary>
        /// АВР. С check недостающие реквизиты дают исключение со списком.
        /// </summary>
        public Stream GetAwpStream(ActLoad act, bool check)
        {
            if (check)
            {
                Check(act);
            }
            ActDoc doc = act.Act;
            // Sender and recipient use BIN only, without the INN fallback that Party applies to
            // consignor and consignee. A null contract date gives an empty element.
            XElement awp = new XElement("awp",
                new XElement("number", doc.GetNumID()),
                new XElement("date", Date(act.Date)),
                new XElement("senderTin", doc.Supplier.BIN),
                new XElement("senderName", doc.Supplier.OrganizationName),
                new XElement("recipientTin", doc.Buyer.BIN),
                new XElement("recipientName", doc.Buyer.OrganizationName),
                new XElement("contractNum", doc.DeliveryContract_NUM),
                new XElement("contractDate", Date(doc.DeliveryContract_DATE)),
                new XElement("works", act.Services.Select(s => new XElement("work",
                    new XElement("name", s.Name),
                    new XElement("unit", s.Unit),
                    new XElement("quantity", Number(s.Quantity)),
                    new XElement("price", Number(s.CostTenge)),
                    new XElement("sumWithoutNds", Number(s.SumWithoutNDS)),
                    new XElement("ndsRate", Number(s.NDS)),
                    new XElement("ndsSum", Number(s.NDSSum)),
                    new XElement("sum", Number(s.Total)),
                    new XElement("gsvsCode", s.CodeGsvs)))),
                new XElement("totalWithoutNds", Number(act.TotalWithoutNDS)),
                new XElement("totalNds", Number(act.TotalNDS)),
                new XElement("total", Number(act.Total)));
            return ToStream(new XElement("awpContainer", awp));
        }

        private static XElement Invoice(ActLoad act, bool check, int version)
        {
            if (check)
            {
                Check(act);
            }
            ActDoc doc = act.Act;
            // The version attribute reads InvoiceV1 or InvoiceV2; the turnover date is the
            // acts-done date or, failing that, the act date, which itself defaults to today.
            XElement invoice = new XElement("invoice",
                new XAttribute("version", "InvoiceV" + version),
                new XElement("date", Date(act.Date)),
                new XElement("num", doc.GetNumID()),
                new XElement("turnoverDate", Date(doc.ActsDateDone ?? act.Date)),
                new XElement("sellers", new XElement("seller",
                    new XElement("tin", doc.Supplier.BIN),
                    new XElement("name", doc.Supplier.OrganizationName),
                    new XElement("address", doc.Supplier.Address),
                    new XElement("kbe", doc.Supplier.KBe),
                    new XElement("iik", doc.Supplier.TengeAccount.Account),
                    new XElement("bik", doc.Supplier.TengeAccount.BIK),
                    new XElement("bank", doc.Supplier.TengeAccount.BankName))),
                new XElement("customers", new XElement("customer",
                    new XElement("tin", doc.Buyer.BIN),
                    new XElement("name", doc.Buyer.OrganizationName),
                    new XElement("address", doc.Buyer.Address),
                    new XElement("statuses", RecieverLetters(doc.Reciever).Select(l => new XElement("status", l))))),
                Party("consignor", doc.Consignor),
                Party("consignee", doc.Consignee),
                new XElement("deliveryTerm",
                    new XElement("contractNum", doc.DeliveryContract_NUM),
                    new XElement("contractDate", Date(doc.DeliveryContract_DATE)),
                    new XElement("destination", doc.Destination),
                    new XElement("warrant", doc.DeliveryProcuracyNo),
                    new XElement("warrantDate", Date(doc.DeliveryProcuracyDate)),
                    new XElement("deliveryCondition", doc.DeliveryMethod)));
            // Elements are written in the order they are added, so paymentForm lands after
            // deliveryTerm and before productSet.
            if (version >= 2)
            {
                invoice.Add(new XElement("paymentForm", MapPaymentForm(doc.ContractPaymentType)));
            }
            // The currency is fixed to KZT because every price goes through CostTenge, which
            // converts non-tenge costs by the act's rate.
            invoice.Add(new XElement("productSet",
                new XElement("currencyCode", "KZT"),
                new XElement("products", act.Services.Select(s => Product(s, version))),
                new XElement("totalPriceWithoutTax", Number(act.TotalWithoutNDS)),
                new XElement("totalNdsAmount", Number(act.TotalNDS)),
                new XElement("totalPriceWithTax", Number(act.Total))));
            return new XElement("invoiceContainer", new XElement("invoiceSet", invoice));
        }

        private static XElement Product(ActService service, int version)
        {
            // Example: Cost 100 (not tenge), rate 450, discount 10, quantity 2, NDS 12 on top
            // gives unitPrice 45000.00, priceWithoutTax 81000.00, ndsAmount 9720.00 and
            // priceWithTax 90720.00; with CostWithNDS the NDS is 81000*12/112 = 8678.57 and the
            // price without tax is 72321.43. turnoverSize repeats the amount without tax.
            XElement product = new XElement("product",
                new XElement("description", service.Name),
                new XElement("unitNomenclature", service.Unit),
                new XElement("quantity", Number(service.Quantity)),
                new XElement("unitPrice", Number(service.CostTenge)),
                new XElement("priceWithoutTax", Number(service.SumWithoutNDS)),
                new XElement("ndsRate", Number(service.NDS)),
                new XElement("ndsAmount", Number(service.NDSSum)),
                new XElement("priceWithTax", Number(service.Total)),
                new XElement("turnoverSize", Number(service.SumWithoutNDS)));
            if (version >= 2)
            {
                // Only version 2 carries the GSVS code and name of each service.
                product.Add(new XElement("gsvsCode", service.CodeGsvs), new XElement("gsvsName", service.NameGsvs));
            }
            return product;
        }

        private static XElement Party(string name, ActOrganization party)
        {
            // The element is written even when every field of the party is empty; tin is taken
            // from INN when BIN is null or empty.
            return new XElement(name,
                new XElement("tin", string.IsNullOrEmpty(party.BIN) ? party.INN : party.BIN),
                new XElement("name", party.OrganizationName),
                new XElement("address", party.Address));
        }

        /// <summary>
        /// Реквизиты, без которых выгрузка не имеет смысла: БИН сторон из 12 цифр, ИИК поставщика
        /// из 20 латинских букв и цифр, хотя бы одна услуга.
        /// </summary>
        private static void Check(ActLoad act)
        {
            ActDoc doc = act.Act;
            // Every failing rule is collected first, so a single exception lists all problems, one
            // per line.
            List<string> errors = new List<string>();
            if (!IsBin(doc.Supplier.BIN))
                errors.Add("БИН поставщика должен состоять из 12 цифр.");
            if (!IsBin(doc.Buyer.BIN))
                errors.Add("БИН покупателя должен состоять из 12 цифр.");
            // A null account counts as empty and fails the length test; the test checks only for
            // 20 characters and no Cyrillic.
            string iik = doc.Supplier.TengeAccount.Account ?? "";
            if (iik.Length != 20 || Rus_Char_Found(iik))
                errors.Add("Неверный формат ИИК банка поставщика.");
            // Services already excludes empty placeholder rows, so an act with only blank rows
            // fails here.
            if (act.Services.Length == 0)
                errors.Add("В акте нет услуг.");
            if (errors.Count > 0)
                throw new Exception(string.Join(Environment.NewLine, errors));
        }

        private static bool IsBin(string bin)
        {
            // Null or any length other than 12 fails before the characters are inspected.
            return bin != null && bin.Length == 12 && bin.All(char.IsDigit);
        }

        private static IEnumerable<string> RecieverLetters(ActReciever reciever)
        {
            bool[] marks = { reciever.A, reciever.B, reciever.C, reciever.D, reciever.E, reciever.F, reciever.G, reciever.H, reciever.I, reciever.J };
            // The flag's position gives its letter: with C and F set, the output is C then F. The
            // sequence is lazy and is read when the XML is built.
            return marks.Select((mark, i) => mark ? ((char)('A' + i)).ToString() : null).Where(l => l != null);
        }

        private static string Number(decimal value)
        {
            // Example: 1234.5 becomes 1234.50, with a dot whatever the machine's culture and no
            // thousands separator.
            return value.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static string Date(DateTime? value)
        {
            // A null date becomes an empty string, so the element is still written, with no
            // content.
            return value?.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture) ?? "";
        }

        private static Stream ToStream(XElement root)
        {
            MemoryStream stream = new MemoryStream();
            // UTF8Encoding(false) writes no byte order mark. AutoFlush pushes the text into the
            // stream before it is rewound, and the writer is left undisposed because disposing it
            // would close the MemoryStream.
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true });
            // Rewinding lets callers read the document from its first byte.
            stream.Position = 0;
            return stream;
        }

        private static bool WriteToFile(Stream xml, string defaultName)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = "XML файлы (*.xml)|*.xml";
            dialog.FileName = defaultName;
            // ShowDialog returns a nullable bool; cancel or null returns false without touching
            // the stream.
            if (dialog.ShowDialog() != true)
                return false;
            using (xml)
            using (FileStream file = File.Create(dialog.FileName))
            {
                xml.CopyTo(file);
            }
            return true;
        }
    }
}
