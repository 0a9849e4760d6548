namespace Cloud.Dto
{
    /// <summary>
    /// Implicit values from Main = 0; append new kinds at the end.
    /// </summary>
    public enum PaymentCalculationItemType
    {
        /// <summary>
        /// Основной
        /// </summary>
        Main,
        
        /// <summary>
        /// Льготный
        /// </summary>
        Preference,
        
        /// <summary>
        /// Ввоз на период
        /// </summary>
        TemporaryImportation,
        
        /// <summary>
        /// Корректировка
        /// </summary>
        Revision,
        
        /// <summary>
        /// Использование ввезенного на период
        /// </summary>
        AfterTemporaryImportation
    }
}
