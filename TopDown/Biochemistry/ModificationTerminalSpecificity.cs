using System;

namespace TopDown.Biochemistry
{
    /// <summary>
    /// Where a modification may stand: None is on a residue inside the chain, the protein flags
    /// at one end, Any at either end, and Anywhere with no restriction at all.
    /// </summary>
    [Flags]
    public enum ModificationTerminalSpecificity
    {
        None = 0,
        NTerminalProtein = 1,
        CTerminalProtein = 2,
        Any = NTerminalProtein | CTerminalProtein,
        Anywhere = 4
    }
}
