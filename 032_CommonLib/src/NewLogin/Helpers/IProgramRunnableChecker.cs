using System.Windows;

namespace CommonLib.NewLogin.Helpers
{
    /// <summary>
    /// Defines the contract for validating which programs are permitted to run within the current workplace.
    /// </summary>
    public interface IProgramRunnableChecker
    {
        /// <summary>
        /// Determines whether the program contained in <see cref="Workplace"/> can be executed.
        /// </summary>
        /// <param name="workplace">
        /// The <see cref="Workplace"/> containing the program to be validated.
        /// </param>
        /// <param name="dialogOwner">The owning window for displayed dialogs.</param>
        /// <returns>
        /// <c>true</c> if the program within the specified <see cref="Workplace"/> is authorized to run;
        /// otherwise, <c>false</c>.
        /// </returns>
        bool IsProgramRunnable(Workplace workplace, Window dialogOwner);
    }
}
