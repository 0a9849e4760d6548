namespace BrokerDataClasses.R2.ElAuxiliaryModels
{
    /// <summary>
    /// Строка графы 31.11 электронной копии: строка графы 40 и её номер в графе 40 (с 1).
    /// </summary>
    public class El_G31_11
    {
        public El_G31_11(int rowNum, DocG40 docG40)
        {
            RowNum = rowNum;
            DocG40 = docG40;
        }

        public int RowNum { get; private set; }

        public DocG40 DocG40 { get; private set; }
    }
}
