namespace Broker.Converters;

/// <summary>
/// Flag to visibility under the name the KDT-KTS and PGC pages use: true shows the element, false collapses it.
/// </summary>
public class BoolToVisibility : BooleanToVisibilityConverter
{
}
