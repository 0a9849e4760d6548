
namespace BrokerDataClasses.KTS
{
    public partial class KTS2
    {
        /// <summary>
        /// КТС по декларации: товары и списочные товары ДТ переносятся копиями (списочный товар
        /// сохраняет ссылку на свой итоговый товар).
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);
            GTD dt = source as GTD;
            if (dt == null)
                return;
            Goodys.Clear();
            foreach (GTDGoody goody in dt.Goodys)
                Goodys.Add(CopyGoody(goody));
            ListGoodys.Clear();
            foreach (GTDGoody goody in dt.ListGoodys)
                ListGoodys.Add(CopyGoody(goody));
        }

        private KTSGoody2 CopyGoody(GTDGoody goody)
        {
            KTSGoody2 copy = new KTSGoody2();
            copy.Assign(goody);
            copy.MainObject = this;
            copy.TotalGoodyID = goody.TotalGoodyID;
            return copy;
        }
    }
}
