using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class GTD
    {
        private readonly List<sprParticipantsVEDRec> fCustomsDelegates = new List<sprParticipantsVEDRec>();

        /// <summary>
        /// Участник ВЭД (справочник 20) - таможенный представитель; 0 - не выбран.
        /// </summary>
        public int CustomsDelegateID { get; set; }

        /// <summary>
        /// Таможенные представители из справочника участников ВЭД.
        /// </summary>
        [XmlIgnore]
        public IReadOnlyList<sprParticipantsVEDRec> CustomsDelegates
        {
            get { return fCustomsDelegates; }
        }

        /// <summary>
        /// Перечитывает таможенных представителей из справочника участников ВЭД (20).
        /// </summary>
        public void ReloadCustomsDelegates()
        {
            fCustomsDelegates.Clear();
            if (AppData.Dictionarys == null || !AppData.Dictionarys.ExistDictionary(20))
                return;
            var dict = AppData.Dictionarys.GetDictionary(20);
            fCustomsDelegates.AddRange(dict.List.OfType<sprParticipantsVEDRec>().Where(r => r.IsCustomsDelegate));
        }
    }
}
