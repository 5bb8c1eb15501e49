// Replaces the safe handles that Microsoft.Windows.CsWin32 generates for the PInvoke overloads that return owned handles.
using System.Runtime.InteropServices;

namespace Microsoft.Win32.SafeHandles
{
    /// <summary>GDI object released with DeleteObject.</summary>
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

    /// <summary>Module released with FreeLibrary.</summary>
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

    /// <summary>Input context released with ImmDestroyContext.</summary>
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
