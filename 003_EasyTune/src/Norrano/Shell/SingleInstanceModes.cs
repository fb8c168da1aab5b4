/*
 * Single-instance modes; NotInited is 0 and therefore the default value.
 */
using System.Reflection.Emit;

using System.Windows;



namespace Norrano.Shell
{
    // Public enum
    public enum SingleInstanceModes
    {
        NotInited,
        ForEveryUser
    }
}
