using BrokerDataClasses.Spr;
using Sector.Core;

namespace BrokerDataClasses
{
    public partial class G24 : SaveObject
    {
        /// <summary>
        /// Выбор из справочников графы: характер сделки (46) - в код графы, особенность сделки (45) -
        /// во второй подраздел.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprDealCharacterRec character)
            {
                Code = character.Code;
                DoPropertyChanged(nameof(Code));
            }
            else if (source is sprDealFeatureRec feature)
            {
                Name = feature.Code;
                DoPropertyChanged(nameof(Name));
            }
            else
            {
                base.Assign(source);
            }
        }

        /// <summary>
        /// Текст графы - её код (StringValue), в XML документа он не пишется.
        /// </summary>
        public override bool ShouldSerializeStringValue()
        {
            return false;
        }
    }
}
