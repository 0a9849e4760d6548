using Sector.Core;

namespace BrokerDataClasses.StatementDT
{
    /// <summary>
    /// Сведения о декларанте в заявлении: участник, как в графе 14 ДТ.
    /// </summary>
    public class DeclInfo : Declarant
    {
        public DeclInfo()
        {
        }

        public DeclInfo(SaveObject mainObject)
        {
            MainObject = mainObject;
        }
    }
}
