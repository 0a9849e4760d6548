namespace Broker.DocCloud;

/// <summary>
/// Represents the screens of the Version History Window.
/// </summary>
public enum VersionHistoryScreen
{
  /// <summary>
  /// Briefly explains the version storage.
  /// </summary>
  Onboarding,
  /// <summary>
  /// Informs about versions loading.
  /// </summary>
  Loading,
  /// <summary>
  /// Represents all the versions as a list with information as icons.
  /// </summary>
  VersionsList,
  /// <summary>
  /// Explanatory window indicating an unrecoverable problem.
  /// </summary>
  FatalError,
  /// <summary>
  /// A window to explain the problem and confirm retry.
  /// </summary>
  ErrorWithRetry,
  /// <summary>
  /// Informs that the version was successfully branched.
  /// </summary>
  BranchedSuccessfully,
}
