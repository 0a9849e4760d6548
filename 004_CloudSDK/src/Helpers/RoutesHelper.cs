/*
 * Groups relative API paths into nested static classes, one per resource. Each class exposes a
 * BASE path plus suffixed paths built as BASE and a segment. All members are const strings, so the
 * concatenation happens at compile time and the values are copied into every assembly that uses
 * them. Editing a path therefore requires rebuilding those callers. No path ends with a slash, so
 * an appended identifier needs its own separator.
 */
namespace Cloud.SDK.Helpers
{
    public static class RoutesHelper
    {
        #region Root

        private const string ROOT = "/api/v1";

        #endregion

        #region DTS

        public static class DTS

        {
            #region Основные url

            public const string BASE = "/api/v1/dts";

            #endregion Основные url

            #region Прочие

            /// <summary>
            /// Evaluates to "/api/v1/dts/finalize". Each suffix below is appended the same way to
            /// its own class's BASE.
            /// </summary>
            public const string FINALIZE = BASE + "/finalize";

            public const string ALLOW_PARTIAL_SAVE = BASE+"/allowpartialsave";

            public const string EXIST = BASE + "/exist";

            #endregion Прочие
        }

        #endregion

        #region Declaration

        public static class Declaration

        {
            #region Основные url

            public const string BASE = "/api/v1/declaration";

            #endregion Основные url

            #region Прочие

            public const string FINALIZE = BASE + "/finalize";

            public const string VERSIONS = BASE + "/versions";

            public const string FILES = BASE + "/files";

            /// <summary>
            /// Same "/allowpartialsave" suffix as in DTS but under the declaration base, which
            /// gives a distinct path.
            /// </summary>
            public const string ALLOW_PARTIAL_SAVE = BASE+"/allowpartialsave";

            #endregion Прочие
        }

        #endregion

        #region DeclarationRegistry
        public static class DeclarationRegistry
        {
            #region Основные url
            public const string BASE = "/api/v1/registry";
            #endregion

            #region Прочие
            /// <summary>
            /// Resolves to "/api/v1/registry/revoke". This class's BASE uses the segment
            /// "registry", not the class name.
            /// </summary>
            public const string REVOKE = BASE + "/revoke";
            #endregion
        }
        #endregion

        #region DevExtreme

        public static class DevExtreme

        {
            #region Основные url

            public const string BASE = "/api/v1/dev";

            #endregion Основные url

            #region Прочие

            public const string ALL = BASE + "/all";

            public const string MAIN_DATA = BASE + "/main";

            public const string GOODS_DATA = BASE + "/goods";

            /// <summary>
            /// Two-segment suffix that gives "/api/v1/dev/versions/detail", separate from
            /// Declaration.VERSIONS at "/api/v1/declaration/versions".
            /// </summary>
            public const string DETAIL_VERSIONS = BASE + "/versions/detail";

            #endregion Прочие
        }

        #endregion

        #region File

        /// <summary>
        /// Inside RoutesHelper the simple name File binds to this nested class rather than
        /// System.IO.File, so file-system calls there need the full name.
        /// </summary>
        public static class File

        {
            #region Основные url

            public const string BASE = "/api/v1/file";

            #endregion Основные url
        }

        #endregion

        #region Ticket

        public static class Ticket

        {
            #region Основные url

            public const string BASE = "/api/v1/ticket";

            #endregion Основные url

            #region Прочие

            public const string SEND_TO_BUH = BASE + "/buh";

            public const string SEND_TO_SECTOR = BASE + "/sector";

            public const string SEND_TO_EMAIL = BASE + "/email";

            public const string SUPPORT_TICKET = BASE + "/support";

            public const string SENDER_INFO = BASE + "/sender";

            #endregion Прочие
        }

        #endregion

        #region Validator

        public static class Validator

        {
            #region Основные url

            public const string BASE = "/api/v1/validator";

            #endregion Основные url

            #region Прочие

            public const string EXECUTE = BASE + "/execute";

            public const string DOWNLOAD = BASE + "/download";

            #endregion Прочие
        }

        #endregion
    }
}
