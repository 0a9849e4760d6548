namespace CommonLib.NewLogin.Enums
{
    /// <summary>
    /// Specifies the state of a component or operation.
    /// </summary>
    /// <remarks>The <see cref="ComponentStateEnum"/> enumeration is used to indicate the current state of
    /// a component or operation, such as whether it is successful, in error, or has no state.</remarks>
    public enum ComponentStateEnum
    {
        /// <summary>
        /// No state is set.
        /// </summary>
        None,

        /// <summary>
        /// Indicates a successful state.
        /// </summary>
        Success,

        /// <summary>
        /// Indicates an error state.
        /// </summary>
        Error
    }
}
