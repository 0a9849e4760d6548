/*
 * Lists the versions of a declaration. Each entry carries the author's workplace and email, a
 * creation date, and per-object version data for the main part and for each goods entry.
 */
using System;
using Cloud.SDK.Models.Declaration.Goods;
using Cloud.SDK.Models.Declaration.Main;

namespace Cloud.SDK.Responses
{
    public class DeclarationDetailVersionResponse : BaseResponse
    {
        public DeclarationDetailVersion[] Versions { get; set; }
    }

    public class DeclarationDetailVersion
    {
        public Guid Id { get; set; }
        public int Version { get; set; }
        public string Workplace { get; set; }
        public string Email { get; set; }
        public DateTime DateCreated { get; set; }

        public DeclarationObjectVersionsType MainObjectVersions { get; set; }
        public GoodsObjectVersionsType[] GoodsObjectVersions { get; set; }
    }
}
