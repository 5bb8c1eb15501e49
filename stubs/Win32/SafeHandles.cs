// 替代 Microsoft.Windows.CsWin32 为返回自有句柄的 PInvoke 重载生成的安全句柄
using System.Runtime.InteropServices;

namespace Microsoft.Win32.SafeHandles
{
    /// <summary>用 DeleteObject 释放的 GDI 对象</summary>
    public class DeleteObjectSafeHandle : SafeHandle
    {
        public DeleteObjectSafeHandle() : base(IntPtr.Zero, true)
        {
        }

        public DeleteObjectSafeHandle(IntPtr preexistingHandle, bool ownsHandle = true) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(preexistingHandle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => DeleteObject(handle) != 0;

        [DllImport("GDI32.dll", ExactSpelling = true)]
        private static extern int DeleteObject(IntPtr ho);
    }

    /// <summary>用 FreeLibrary 释放的模块</summary>
    public class FreeLibrarySafeHandle : SafeHandle
    {
        public FreeLibrarySafeHandle() : base(IntPtr.Zero, true)
        {
        }

        public FreeLibrarySafeHandle(IntPtr preexistingHandle, bool ownsHandle = true) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(preexistingHandle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => FreeLibrary(handle) != 0;

        [DllImport("KERNEL32.dll", ExactSpelling = true)]
        private static extern int FreeLibrary(IntPtr hLibModule);
    }

    /// <summary>用 ImmDestroyContext 释放的输入上下文</summary>
    public class ImmDestroyContextSafeHandle : SafeHandle
    {
        public ImmDestroyContextSafeHandle() : base(IntPtr.Zero, true)
        {
        }

        public ImmDestroyContextSafeHandle(IntPtr preexistingHandle, bool ownsHandle = true) : base(IntPtr.Zero, ownsHandle)
        {
            SetHandle(preexistingHandle);
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => ImmDestroyContext(handle) != 0;

        [DllImport("IMM32.dll", ExactSpelling = true)]
        private static extern int ImmDestroyContext(IntPtr param0);
    }
}
