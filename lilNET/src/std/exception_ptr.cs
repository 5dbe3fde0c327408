/*
 * Declares an 8-byte sequential struct whose Copy and Destroy forward the raw addresses to Module1
 * helpers, leaving copy and destruction to native code.
 */
namespace std
{
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  [NativeCppClass]
  [StructLayout(LayoutKind.Sequential, Size=8)]
  internal struct exception_ptr
  {
    [SpecialName]
    public static unsafe void Copy(exception_ptr* A_0, exception_ptr* A_1)
    {
      Module1.__ExceptionPtrCopy((void*) A_0, (void*) A_1);
    }

    [SpecialName]
    public static unsafe void Destroy(exception_ptr* A_0)
    {
      Module1.__ExceptionPtrDestroy((void*) A_0);
    }
  }
}
