namespace BrokerDataClasses.KDTKTS
{
    /// <summary>
    /// Товар КДТ.
    /// </summary>
    public class KDTKTSGoody : GTDGoody
    {
    }
}
