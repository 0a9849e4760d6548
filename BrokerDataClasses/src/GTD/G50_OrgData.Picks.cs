using BrokerDataClasses.Spr;

namespace BrokerDataClasses
{
    public partial class G50_OrgData
    {
        /// <summary>
        /// Выбор из справочников КАТО и категорий: код в свои поля KATO и Kategory (их показывает
        /// страница графы 50).
        /// </summary>
        public override void Assign(object source)
        {
            switch (source)
            {
                case sprKatoRec kato:
                    KATO = kato.Code;
                    DoPropertyChanged(nameof(KATO));
                    break;
                case sprKategoriiRec category:
                    Kategory = category.Code;
                    DoPropertyChanged(nameof(Kategory));
                    break;
                default:
                    base.Assign(source);
                    break;
            }
        }
    }
}
