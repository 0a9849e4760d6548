namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// Rows returned by IMNRService.GetCodeExceptions for a date.
    /// </summary>
    public class MnrCodeExceptionsDto
    {
        public string GroupCode { get; set; }
        public bool IsException { get; set; }
    }
}
