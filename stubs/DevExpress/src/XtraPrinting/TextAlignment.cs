// Stand-in for DevExpress.XtraPrinting.TextAlignment (DevExpress reporting): the alignment names the callers use.
namespace DevExpress.XtraPrinting
{
	public enum TextAlignment
	{
		TopLeft
	}
}
