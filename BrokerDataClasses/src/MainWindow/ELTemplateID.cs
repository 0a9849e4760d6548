namespace BrokerDataClasses
{
    /// <summary>
    /// Шаблон электронной копии, по которому идёт контроль (AppData.ELFLK.Exec((int)id, xml)).
    /// The numbers are not in the repository; the Russian names are taken as the same templates as
    /// GTD/GTDS/KDT/KTS (the FLK buttons pass them where ExecFLK tests the English ones).
    /// </summary>
    public enum ELTemplateID
    {
        GTD,
        GTDS,
        KDT,
        KTS,
        Ot1,
        Декларация_на_товары = GTD,
        Декларация_на_товары_ДТС_версия_1_5 = GTDS,
        КДТ = KDT,
        КТС = KTS
    }
}
