namespace BrokerDataClasses
{
    /// <summary>
    /// Метка блока Core.Ambient (using (Ambient.Slot&lt;QuasiTypeId&gt;.Begin(new QuasiTypeId())) { ... }):
    /// внутри блока дата ДТ ставится окном присвоения номера.
    /// </summary>
    public class QuasiTypeId
    {
    }
}
