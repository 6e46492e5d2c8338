/*
 * Freezes a WPF freezable object when it reports that it can be frozen, and otherwise leaves it
 * unchanged.
 */
using System.Windows;

namespace JalraLia.NET.Common.Utils.ExtensionMethods
{
    public static class FreezableExtensions
    {
        public static void TryFreeze ( this Freezable freezable )
        {
            if ( freezable.CanFreeze )
                freezable.Freeze ( );
        }
    }
}
