using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Строка сведений СТЗ графы 31. MainObject - товар.
    /// </summary>
    public partial class GoodsSTZTypeRec : SaveObject
    {
        public GoodsSTZTypeRec()
        {
        }

        public GoodsSTZTypeRec(SaveObject mainObject)
        {
            MainObject = mainObject;
        }

        public string GoodDecscription { get; set; }
    }
}
