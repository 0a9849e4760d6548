using Sector.Core;

namespace BrokerDataClasses.MDP
{
    /// <summary>
    /// Водитель: ФИО, должность, страна регистрации и документ, удостоверяющий личность.
    /// </summary>
    public class MDPDriver : SaveObject
    {
        public string SurName { get; set; }

        public string Name { get; set; }

        public string MiddleName { get; set; }

        public string Post { get; set; }

        public CodeInfo RegCountry { get; set; } = new CodeInfo();

        public IdentityCard IdentityCard { get; set; } = new IdentityCard();
    }
}
