/*
 * Builds two pipe names, Sector.ToGTM and Sector.ToSTS, from one prefix.
 */
namespace Cat.Desktop.SDK;

public static class PipeNames
{
    private const string Prefix = "Sector";

    public static string ToGTM => $"{Prefix}.ToGTM";
    public static string ToSTS => $"{Prefix}.ToSTS";
}
