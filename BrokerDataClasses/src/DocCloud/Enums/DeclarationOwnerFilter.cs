namespace BrokerDataClasses.DocCloud.Enums
{
    /// <summary>
    /// Отбор деклараций облака по владельцу (пункты списка «Все», «Мои»).
    /// </summary>
    public enum DeclarationOwnerFilter
    {
        All,
        My
    }
}
