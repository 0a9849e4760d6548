namespace GoodsInfo.Domain
{
    /// <summary>
    /// Направление перемещения товара.
    /// </summary>
    public enum GtdDirectionEnum
    {
        Import,
        Export
    }
}
