namespace BrokerDataClasses.Static
{
    /// <summary>
    /// Номера справочников (AppData.Dictionarys.GetDictionary), которые открывают графы страниц КДТ/КТС;
    /// те же номера, что у тех же граф ДТ (GTDMain).
    /// </summary>
    public enum DictList
    {
        /// <summary>Графы 10, 11, 15-17: страны.</summary>
        sprContryCode = 1,

        /// <summary>Графа 1: таможенные процедуры.</summary>
        sprRegimeType = 9,

        /// <summary>Графа 7: виды перемещения товаров.</summary>
        sprMovementType = 10,

        /// <summary>Графа 22: валюты.</summary>
        sprValuteCode = 12,

        /// <summary>Графы 18, 21: виды транспорта.</summary>
        sprTransportType = 13,

        /// <summary>Графа 20: условия поставки.</summary>
        gd_PlaceCode = 25,

        /// <summary>Графа 24, вторая часть: особенности сделки.</summary>
        sprCustomCostDialog = 45,

        /// <summary>Графа 24: характер сделки.</summary>
        sprCustomsCost = 46
    }
}
