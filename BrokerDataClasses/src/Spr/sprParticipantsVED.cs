using System.ComponentModel;
using BaseDict;

namespace BrokerDataClasses.Spr
{
    /// <summary>
    /// Справочник «Участники ВЭД».
    /// </summary>
    [Dictionary]
    public class sprParticipantsVED : BaseDictionary
    {
        public sprParticipantsVED()
        {
            ID = 20;
            Name = "Участники ВЭД";
            WindowTypeName = "Broker.SprDlg.DlgParticipantsVED";
            fList = new BindingList<sprParticipantsVEDRec>();
            fOriginalList = new BindingList<sprParticipantsVEDRec>();
            Load("ParticipantsVED");
        }

        private bool fIsRussian;

        /// <summary>
        /// Справочник работает с российскими участниками (IsRussian) до EndRussian; список
        /// не фильтруется, режим читают окна и IsRussian().
        /// </summary>
        public void BeginRussian()
        {
            fIsRussian = true;
        }

        public void EndRussian()
        {
            fIsRussian = false;
        }

        public bool IsRussian()
        {
            return fIsRussian;
        }

        /// <summary>
        /// Первый участник текущего списка с этим БИН; пустой БИН - null.
        /// </summary>
        public sprParticipantsVEDRec GetParticipantByBIN(string bin)
        {
            if (string.IsNullOrEmpty(bin))
                return null;
            foreach (sprParticipantsVEDRec rec in fList)
                if (rec.BIN == bin)
                    return rec;
            return null;
        }
    }
}
