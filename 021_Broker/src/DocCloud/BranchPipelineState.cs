/*
 * Holds a branch pipeline's current step, the version it starts from and an optional resulting
 * version number.
 */
using BrokerDataClasses;

namespace Broker.DocCloud
{
    public class BranchPipelineState
    {
        public BranchPipelineStep Step { get; set; }

        public int VersionFrom { get; set; }

        public int? NewVersion { get; set; }
    }
}
