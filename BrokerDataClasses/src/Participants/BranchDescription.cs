/*
 * Describes a participant's branch, which owns its ITN and address; IsEmpty judges the branch by
 * name, BIN, KPP and ITN text, and Clear resets those and replaces the address.
 */
using Sector.Core;

namespace BrokerDataClasses
{
    /// <summary>
    /// Обособленное подразделение (филиал) участника: наименование, БИН, КПП, язык, номера и
    /// адрес.
    /// </summary>
    public partial class BranchDescription : SaveObject
    {
        public BranchDescription()
        {
            ITN = new ITN { ParentObject = this };
            Address = new Address(this);
        }

        public string OrganizationName { get; set; }

        public string BIN { get; set; }

        public string KPP { get; set; }

        public string OKPO { get; set; }

        /// <summary>ID записи справочника «Языки».</summary>
        public int NameLang { get; set; }

        public ITN ITN { get; set; }

        public Address Address { get; set; }

        public bool IsEmpty()
        {
            // OKPO, NameLang and the address are not checked, so a branch with only those filled
            // counts as empty.
            return string.IsNullOrEmpty(OrganizationName) && string.IsNullOrEmpty(BIN) && string.IsNullOrEmpty(KPP)
                && string.IsNullOrEmpty(ITN?.ToString());
        }

        public void Clear()
        {
            OrganizationName = null;
            BIN = null;
            KPP = null;
            ITN?.Clear();
            // A new address owned by this branch replaces the old one; OKPO and NameLang are left
            // unchanged.
            Address = new Address(this);
        }
    }
}
