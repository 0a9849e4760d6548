namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Товар КДТ.
    /// </summary>
    public partial class KDTKTSGoody : GTDGoody
    {
    }
}
