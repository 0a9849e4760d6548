namespace Broker.Excel.Models
{
    /// <summary>
    /// Outcome of checking one value; ErrorMessage is meaningful only when IsSuccess is false.
    /// </summary>
    public class ValidationResult
    {
        /// <summary>
        /// Валидация прошла без ошибок
        /// </summary>
        public bool IsSuccess { get; set; }


        /// <summary>
        /// Текст ошибки переданного значения
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
