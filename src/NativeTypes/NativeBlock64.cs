/*
 * Reserves 64 bytes for a native object, of which only the first eight are named; Release passes
 * its address to Module1.azi.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeTypes
{
  [StructLayout(LayoutKind.Sequential, Size = 64)]
  [UnsafeValueType]
  [NativeCppClass]
  internal struct NativeBlock64
  {
    private long mStorage;
    
    public static unsafe void Release(NativeBlock64* block)
    {
      Module1.azi((mb*) block);
    }
  }
}
