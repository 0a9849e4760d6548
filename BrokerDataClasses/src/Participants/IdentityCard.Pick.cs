using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class IdentityCard
    {
        /// <summary>
        /// Выбор из справочника «Кем выдан документ, удостоверяющий личность»: наименование
        /// выдавшей организации; из справочников видов документа (23, ЕАЭС 74, коды видов
        /// документов 33 для АСТАНА-1): код и название вида.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprChDocWhoGiveRec rec)
            {
                OrganizationName = rec.Name;
                DoPropertyChanged(nameof(OrganizationName));
            }
            else if (source is sprIdentityDocRec kind)
                AssignKind(kind.Code, kind.Name);
            else if (source is sprIdentityDocRecEEC kindEEC)
                AssignKind(kindEEC.KindCode, kindEEC.DocumentName);
            else if (source is sprDocumentCodeRec code)
                AssignKind(code.Code, code.Name);
            else
            {
                base.Assign(source);
            }
        }

        private void AssignKind(string code, string name)
        {
            IdentityCardType = code;
            IdentityCardName = name;
            DoPropertyChanged(nameof(IdentityCardType));
            DoPropertyChanged(nameof(IdentityCardName));
        }
    }
}
