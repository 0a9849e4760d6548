/*
 * Two branching modes: save unsaved changes first, or ignore them.
 */
namespace Broker.DocCloud;

public enum VersionBranchMode
{
  SaveUnsaved,
  IgnoreUnsaved
}
