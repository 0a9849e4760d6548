using System.Collections.Generic;
using System.Linq;

namespace Broker.GTD.R2.G33Components.Models
{
    /// <summary>
    /// Marking of box 33.3 (resolution 2): the GTIN of the goods and its NTIN codes.
    /// </summary>
    public class G33_3Marking
    {
        private readonly List<string> _ntins = new List<string>();

        public string Gtin { get; set; }

        public IReadOnlyList<string> Ntins
        {
            get { return _ntins; }
        }

        /// <summary>
        /// Replaces the NTIN codes with the given ones; null clears them.
        /// </summary>
        public void ReplaceNtins(IEnumerable<string> ntins)
        {
            _ntins.Clear();
            if (ntins != null)
                _ntins.AddRange(ntins);
        }

        /// <summary>
        /// The NTIN codes in their order, blank ones left out.
        /// </summary>
        public IEnumerable<string> GetNtinTokens()
        {
            return _ntins.Where(ntin => !string.IsNullOrWhiteSpace(ntin));
        }
    }
}
