namespace Cat.Desktop.SDK.Dtos
{
    /// <summary>
    /// TreeName and Name are filled from CData by Decrypt.
    /// </summary>
    public class TnvedDescriptionDto
    {
        public string TreeName { get; set; }
        public string Name { get; set; }
        public string CData { get; set; }
    }
}
