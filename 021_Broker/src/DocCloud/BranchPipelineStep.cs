namespace Broker.DocCloud;

/// <summary>
/// Branching steps in the order they run.
/// </summary>
public enum BranchPipelineStep
{
  /// <summary>
  /// Presave unsaved edition.
  /// </summary>
  SaveUnsaved,
  /// <summary>
  /// Branch version.
  /// </summary>
  Branch,
  /// <summary>
  /// Load the latest version of the branched declaration.
  /// </summary>
  Load
}
