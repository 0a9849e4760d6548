namespace BrokerDataClasses
{
    public partial class GTDGoody
    {
        /// <summary>
        /// Графы 36 и 44 знают свой товар (MainObject): их редакторы и пересчёты идут от товара.
        /// </summary>
        private void SetBoxesOwner()
        {
            g36.MainObject = this;
            g44.MainObject = this;
        }
    }
}
