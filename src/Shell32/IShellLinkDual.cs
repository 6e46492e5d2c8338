using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Shell32
{
    /// <summary>
    /// The shell link object of a .lnk item; IShellLinkDual2 extends it. Only Path and Arguments
    /// are declared, with the DispIds of the real interface.
    /// </summary>
    [ComImport, Guid("88A05C00-F000-11CE-8350-444553540000"), TypeIdentifier]
    public interface IShellLinkDual
    {
        [DispId(0x60020000)]
        string Path { [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(0x60020000), MethodImpl(MethodImplOptions.InternalCall)] set; }
        // Description and WorkingDirectory (a getter and a setter each) come before Arguments.
        void _VtblGap1_4();
        [DispId(0x60020006)]
        string Arguments { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020006)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(0x60020006)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
    }
}
