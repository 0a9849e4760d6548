// Stand-in for DW.RtfWriter (not served here): the enumerations PrintRtf uses.
namespace DW.RtfWriter
{
    public enum PaperSize { A4 }

    public enum PaperOrientation { Portait, Landscape }

    public enum Lcid { English = 1033 }

    public enum Direction { Top, Right, Bottom, Left }

    public enum Align { Left, Center, Right }

    public enum AlignVertical { Top, Middle, Bottom }

    public enum BorderStyle { None, Single }

    public enum FontStyleFlag { Bold }
}
