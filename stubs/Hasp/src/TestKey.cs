// Stand-in for the HASP (Sentinel) dongle API (TestKey: list, workplace, GTD counter on the dongle).
// No dongle driver here: it finds no dongle, so no check that needs one can pass.
using System;
using System.Collections.Generic;

namespace Sector.Account.Advanced
{
    public static class TestKey
    {
        private const string NoKeyMessage = "Ключ HASP не найден";

        /// <summary>
        /// Проверка доступа к ключам: "OK" только при работающем драйвере; здесь его нет.
        /// </summary>
        public static string GetResult()
        {
            return "HASP_NO_DRIVER";
        }

        /// <summary>
        /// Идентификаторы найденных ключей: всегда пусто.
        /// </summary>
        public static List<uint> GetList()
        {
            return new List<uint>();
        }

        public static int GetWorkPlace(uint keyId)
        {
            throw new InvalidOperationException(NoKeyMessage);
        }

        public static int ReadGtdNumber(uint keyId)
        {
            throw new InvalidOperationException(NoKeyMessage);
        }

        public static void WriteGtdNumber(uint keyId, int value)
        {
            throw new InvalidOperationException(NoKeyMessage);
        }
    }
}
