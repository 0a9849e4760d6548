namespace BrokerDataClasses.Spr
{
    public partial class sprDeclarantG54Rec
    {
        /// <summary>Контакты декларанта.</summary>
        public ContactsClass Contacts { get; set; }
    }
}
