using Sector.Core;

namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// КДТ/КТС в таблице KDT (не в таблице GTD своего базового класса) под своим видом документа (DocTypeID 10, по нему
    /// главное окно отличает ее от КДТ), с декларацией, которую она корректирует.
    /// </summary>
    [SaveClass(AutoIncKey = false, TableName = "KDT", IsHistoryTable = false)]
    public partial class KDTKTS
    {
        public override void Save()
        {
            fDocTypeID = 10;
            base.Save();
        }
    }
}
