namespace GoodsInfo.Domain
{
    /// <summary>
    /// Строка дерева ТН ВЭД (таблица dbo.TnvedTree, та же запись, что и в каталоге 030).
    /// Id и ParentId - ключ и ссылка на родителя, по которым строится дерево.
    /// </summary>
    public class TnvedTree : Cat.Desktop.SDK.Entities.TnvedTree
    {
        public int Id
        {
            get { return ID; }
        }

        public int ParentId
        {
            get { return Parent; }
        }
    }
}
