using System;
using System.Reflection;
using BaseDict;

namespace BrokerDataClasses
{
    public static partial class AppData
    {
        private static DictionaryList fDictionarys;

        /// <summary>
        /// The dictionaries of this assembly and of the country one (Discionary), with their windows
        /// from Broker when it is there (the launcher and its modules); the program's database must be
        /// open. A failure leaves them empty (IsLoaded false).
        /// </summary>
        private static DictionaryList LoadDictionarys()
        {
            DictionaryList dictionarys = new DictionaryList();
            try
            {
                Assembly dialogs = null;
                try
                {
                    dialogs = Assembly.Load("Broker");
                }
                catch (Exception)
                {
                }
                DictionaryList countries = new DictionaryList();
                countries.Load(typeof(Spr.sprCountry).Assembly, dialogs);
                dictionarys.Load(typeof(AppData).Assembly, dialogs);
                dictionarys.AddRange(countries);
            }
            catch (Exception)
            {
                return new DictionaryList();
            }
            return dictionarys;
        }
    }
}
