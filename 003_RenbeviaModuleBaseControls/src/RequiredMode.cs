/*
 * Flag values where RequiredAndBalance, 3, is Required and Balance combined.
 */
using System;

namespace Renbevia.ModuleBase.Controls
{
    [Flags]
    public enum RequiredMode : short
    {
        None = 0,
        Required = 1,
        Balance = 2,
        RequiredAndBalance = 3,
    }
}
