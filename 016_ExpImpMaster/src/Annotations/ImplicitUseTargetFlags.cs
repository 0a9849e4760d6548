/*
 * Combinable target flags; WithMembers is 1|2 = 3, and Default covers Itself alone.
 */
namespace ExpImpMaster.Annotations
{
    using System;

    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members,
        Default = Itself
    }
}
