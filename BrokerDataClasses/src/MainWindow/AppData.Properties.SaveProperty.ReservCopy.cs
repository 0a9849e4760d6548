namespace BrokerDataClasses
{
    public static partial class AppData
    {
        public static partial class Properties
        {
            public static partial class SaveProperty
            {
                /// <summary>
                /// Делать резервную копию документа, когда его закрывают без сохранения.
                /// </summary>
                public static bool IsMakeReservCopy { get; set; }
            }
        }
    }
}
