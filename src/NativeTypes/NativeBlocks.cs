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
    public struct UpdateManagerBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct EntitlementBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct RunningApplicationBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct ServerBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct SessionBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct StorageDriveBlock
    {
    }

    [StructLayout(LayoutKind.Sequential, Size = 16)]
    [UnsafeValueType]
    [NativeCppClass]
    public struct UsbDeviceBlock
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
