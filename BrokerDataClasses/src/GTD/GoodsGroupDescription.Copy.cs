namespace BrokerDataClasses
{
    public partial class GoodsGroupDescription
    {
        /// <summary>
        /// Очищает описание: текст описания, номер реестра ОИС и позиции.
        /// </summary>
        public void Clear()
        {
            GoodsDescription = null;
            IPORegistryNumber = null;
            List.Clear();
        }

        /// <summary>
        /// Копирует описание другого товара: позиции добавляются копиями (своими для этого товара),
        /// текст описания и номер реестра ОИС - только на место пустых.
        /// </summary>
        public void CopyGraph(GoodsGroupDescription source)
        {
            if (source == null || ReferenceEquals(source, this))
                return;
            if (string.IsNullOrEmpty(GoodsDescription))
                GoodsDescription = source.GoodsDescription;
            if (string.IsNullOrEmpty(IPORegistryNumber))
                IPORegistryNumber = source.IPORegistryNumber;
            foreach (GoodsGroupInformation item in source.List)
            {
                var copy = new GoodsGroupInformation(MainObject);
                DocumentXml.CopyTo(item, copy);
                List.Add(copy);
            }
            ReCalcStringValue();
        }
    }
}
