using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NativeTypes
{
    /// <summary>
    /// 16-byte native blocks that share one native object; the first 8 bytes hold the object
    /// pointer. A block from Module1.CopyBlock16 keeps its object alive until
    /// Module1.ReleaseBlock16 releases it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16B
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16F
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16G
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16H
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16I
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16J
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct Block16K
    {
    }

    [NativeCppClass]
    public struct mb
    {
    }

    [NativeCppClass]
    public struct kt
    {
    }
}
