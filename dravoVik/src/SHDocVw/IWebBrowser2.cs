/*
 * COM interop declaration of the web browser control's IWebBrowser2 interface, declaring Name,
 * Visible and Navigate2. TypeIdentifier together with the fixed GUID marks it as an embedded
 * interop type, so the runtime treats it as equivalent to other declarations of the same
 * interface. The DispId values mirror the dispatch IDs of the COM interface.
 */
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SHDocVw
{
    [TypeIdentifier]
    [DefaultMember("Name")]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [ComImport]
    public interface IWebBrowser2 : IWebBrowserApp
    {
        [DispId(0)]
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Marshaled as VARIANT_BOOL, where true crosses as -1, rather than as a default bool.
        /// </summary>
        [DispId(402)]
        bool Visible
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(402)]
            [return: MarshalAs(UnmanagedType.VariantBool)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(402)]
            [param: In]
            [param: MarshalAs(UnmanagedType.VariantBool)]
            set;
        }

        /// <summary>
        /// URL, flags, target frame, post data and headers all cross as VARIANTs passed by
        /// reference, and the last four are Optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [DispId(500)]
        void Navigate2(
            [In] [MarshalAs(UnmanagedType.Struct)] ref object URL,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object Flags,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object TargetFrameName,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object PostData,
            [In] [Optional] [MarshalAs(UnmanagedType.Struct)] ref object Headers);
    }
}
