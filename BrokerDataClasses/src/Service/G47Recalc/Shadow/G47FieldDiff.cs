namespace BrokerDataClasses.Service.G47Recalc.Shadow
{
    /// <summary>
    /// Расхождение одного поля: значение старого и нового механизма.
    /// </summary>
    public class G47FieldDiff
    {
        public string Field { get; set; }

        public string Old { get; set; }

        public string New { get; set; }
    }
}
