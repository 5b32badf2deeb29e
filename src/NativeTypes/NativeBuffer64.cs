/*
 * Reserves 64 bytes for a native buffer, of which only the first eight are named; Release passes
 * its address to Module1.axg.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeTypes
{
  [StructLayout(LayoutKind.Sequential, Size = 64)]
  [NativeCppClass]
  [UnsafeValueType]
  internal struct NativeBuffer64
  {
    private long mStorage;
    
    public static unsafe void Release(NativeBuffer64* buffer)
    {
      Module1.axg((kt*) buffer);
    }
  }
}
