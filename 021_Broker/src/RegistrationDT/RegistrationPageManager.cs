using BrokerDataClasses.DocCloud.Models;
using System.Threading.Tasks;

namespace Broker.RegistrationDT;

/// <summary>
/// Responsible for managing registration windows.
/// </summary>
public interface IPageManager
{
  /// <summary>
  /// The page methods take the registration data so a later page can resume or retry with it.
  /// </summary>
  void ShowMainPage(RegistrationDTData data);

  void ShowProgressPage(RegistrationDTData data, string text);

  void ShowConflictPage(RegistrationDTData data, RegistrationDTConflict conflictDeclaration);

  /// <summary>
  /// The retry mode picks which operation is repeated when the user retries.
  /// </summary>
  void ShowNoInternetPage(RegistrationDTData data, RetryMode retryMode);

  void ShowErrorPage(RegistrationDTData data, RetryMode retryMode, string text);

  /// <summary>
  /// Only the success page takes no registration data, since nothing is left to repeat.
  /// </summary>
  void ShowSuccessPage(string description);

  /// <summary>
  /// Starts the registration process, including window transition logic.
  /// </summary>
  Task Register(RegistrationDTData data);

  /// <summary>
  /// Starts the update registration process, including window transition logic.
  /// </summary>
  Task UpdateRegister(RegistrationDTData data);

  /// <summary>
  /// Starts the cancel registration process, including window transition logic.
  /// </summary>
  Task CancelRegister(RegistrationDTData data);

  /// <summary>
  /// Closes registration windows.
  /// </summary>
  void Close();
}

/// <summary>
/// Picks which registration operation is run again when the user retries.
/// </summary>
public enum RetryMode
{
  /// <summary>
  /// Повторяется метод регистрации
  /// </summary>
  Register,
  /// <summary>
  /// Повторяется метод регистрации внесений изменений
  /// </summary>
  UpdateRegister,
  /// <summary>
  /// Повторяется метод регистрации аннулирования СТ
  /// </summary>
  CancelRegister
}
