namespace BrokerDataClasses.Spr
{
    public partial class sprParticipantsVEDRec
    {
        /// <summary>
        /// Выбор из справочника видов документов, удостоверяющих личность (ЕАЭС): код и название
        /// вида документа участника по классификатору ЕАЭС; прочее - по одноимённым колонкам.
        /// </summary>
        public override void Assign(object source)
        {
            if (source is sprIdentityDocRecEEC rec)
            {
                IdentityCardTypeEEC = rec.KindCode;
                IdentityCardNameEEC = rec.DocumentName;
                DoPropertyChanged(nameof(IdentityCardTypeEEC));
                DoPropertyChanged(nameof(IdentityCardNameEEC));
            }
            else
            {
                base.Assign(source);
            }
        }
    }
}
