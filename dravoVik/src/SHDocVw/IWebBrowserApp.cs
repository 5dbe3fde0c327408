/*
 * COM interop declaration of IWebBrowserApp, which IWebBrowser2 extends. It exposes only Name, at
 * DispId 0 and returned as a BSTR.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [TypeIdentifier]
    [DefaultMember("Name")]
    [Guid("0002DF05-0000-0000-C000-000000000046")]
    [ComImport]
    public interface IWebBrowserApp : IWebBrowser
    {
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
