/*
 * Gathers content-type string constants under three comments: raw file formats, document formats
 * and image formats. Most values take a lowercase "prefix/format" shape such as "gtd/pdf", while
 * four raw values are single words. Because they are const, callers in other assemblies embed the
 * literal at compile time, so a changed value only reaches them after they are rebuilt.
 */
namespace Cloud.Dto
{
    public class ContentTypeConsts
    {
        //Raw file formats
        public const string GTD_XD3 = "gtd/xd3";
        /// <summary>
        /// These four values carry no slash and no format part, unlike every other constant here.
        /// </summary>
        public const string DTS1_ZIP = "dts1";
        public const string DTS2_ZIP = "dts2";
        public const string KDT_ZIP = "kdt";
        public const string PGC_ZIP = "pgc";

        //Documents formats
        public const string GTD_SBUH = "gtd/sbuh";
        public const string GTD_CC = "gtd/cc";
        public const string GTD_PDF = "gtd/pdf";
        public const string GTD_BUH_PDF = "gtd_buh/pdf";
        public const string GTD_INFO_PDF = "gtd_info/pdf";
        public const string KDT_PDF = "kdt/pdf";
        public const string PGC_PDF = "pgc/pdf";
        public const string TD_XT3 = "td/xt3";
        public const string TD_PDF = "td/pdf";
        public const string ACT_CB3 = "act/cb3";
        public const string ACT_SF = "act/sf";
        public const string ACT_AWP = "act/awp";
        public const string ACT_PDF = "act/pdf";

        //Image formats
        public const string GTD_PNG = "gtd/png";
        public const string GTD_INFO_PNG = "gtd_info/png";
        public const string GTD_BUH_PNG = "gtd_buh/png";
        public const string KDT_PNG = "kdt/png";
        public const string PGC_PNG = "pgc/png";
        public const string TD_PNG = "td/png";
        public const string ACT_PNG = "act/png";
    }
}
