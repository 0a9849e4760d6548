using BrokerDataClasses;

namespace Broker.Spr
{
    /// <summary>
    /// Номера справочников, которые открывают редакторы заявления к ДТ.
    /// </summary>
    public static class EDictionary
    {
        /// <summary>Виды платежей.</summary>
        public const int SprPaymentKinds = (int)DictionarysID.sprKVTP;

        /// <summary>Валюты.</summary>
        public const int SprCurrencies = (int)DictionarysID.sprValuta;

        /// <summary>Виды документов (коды документов заполнившего заявление).</summary>
        public const int SprFillInfDocFillKinds = (int)DictionarysID.sprTypeDoc;

        /// <summary>Декларанты (лица, заполняющие декларацию).</summary>
        public const int sprDeclarantG54 = (int)DictionarysID.sprDeclarant;
    }
}
