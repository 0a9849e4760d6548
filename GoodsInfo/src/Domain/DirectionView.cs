namespace GoodsInfo.Domain
{
    /// <summary>
    /// Направление с наименованием для выпадающего списка.
    /// </summary>
    public class DirectionView
    {
        public GtdDirectionEnum Direction { get; set; }

        public string Name { get; set; }
    }
}
