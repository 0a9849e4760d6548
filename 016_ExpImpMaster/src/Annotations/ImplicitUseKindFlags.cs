/*
 * Combinable bit flags for implicit use; Default is 1|2|4 = 7, which leaves out the value-8 flag.
 */
namespace ExpImpMaster.Annotations
{
    using System;

    [Flags]
    public enum ImplicitUseKindFlags
    {
      Access = 1,
      Assign = 2,
      InstantiatedWithFixedConstructorSignature = 4,
      InstantiatedNoFixedConstructorSignature = 8,
      Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    }
}
