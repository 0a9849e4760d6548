/*
 * Bundles the three method-1 parts: basis, additional charges and deductions. Each is created with
 * the object, so callers can fill them without null checks.
 */
namespace BrokerDataClasses.DTS2
{
    /// <summary>
    /// Метод 1: основа расчёта, начисления и вычеты.
    /// </summary>
    public class DTSMethod1Type
    {
        public Method1CalculationBasisType Method1CalculationBasis { get; set; } = new Method1CalculationBasisType();

        public Method1AdditionalSumType Method1AdditionalSum { get; set; } = new Method1AdditionalSumType();

        public Method1DeductionType Method1Deduction { get; set; } = new Method1DeductionType();
    }
}
