namespace CommonLib.NewLogin.Converters
{
    /// <summary>
    /// Specifies mathematical or numeric operations that can be performed.
    /// </summary>
    public enum MathOperation
    {
        /// <summary>
        /// Specifies an addition operation.
        /// </summary>
        Add,
       
        /// <summary>
        /// Specifies a subtraction operation.
        /// </summary>
        Subtract,
        
        /// <summary>
        /// Specifies a multiplication operation.
        /// </summary>
        Multiply,
        
        /// <summary>
        /// Specifies a division operation.
        /// </summary>
        Divide,
        
        /// <summary>
        /// Specifies the exponentiation operation.
        /// </summary>
        Pow
    }
}
