using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

using Microsoft.Win32.SafeHandles;

namespace Windows.Win32
{
    [GeneratedCode("Microsoft.Windows.CsWin32", "0.3.183+73e6125f79.RR")]
    internal static class PInvoke
    {
        internal const uint WM_SIZE = 5u;

        internal const uint WM_PAINT = 15u;

        internal const uint WM_WINDOWPOSCHANGED = 71u;

        internal const uint SIZE_RESTORED = 0u;

        internal const uint SIZE_MINIMIZED = 1u;

        internal const uint SIZE_MAXIMIZED = 2u;

        internal const uint SIZE_MAXSHOW = 3u;

        internal const uint SIZE_MAXHIDE = 4u;

        internal const uint WM_WINDOWPOSCHANGING = 70u;

        internal const uint WM_SIZING = 532u;

        internal const uint WM_GETMINMAXINFO = 36u;

        internal const uint WM_INPUTLANGCHANGE = 81u;

        internal const uint WM_IME_COMPOSITION = 271u;

        internal const uint WM_ERASEBKGND = 20u;

        internal const uint WM_CLIPBOARDUPDATE = 797u;

        [DllImport("GDI32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL DeleteObject(global::Windows.Win32.Graphics.Gdi.HGDIOBJ ho);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static DeleteObjectSafeHandle CreatePatternBrush(SafeHandle hbm)
        {
            bool hbmAddRef = false;
            try
            {
                global::Windows.Win32.Graphics.Gdi.HBITMAP __hbm_local;
                if (hbm is not null)
                {
                    hbm.DangerousAddRef(ref hbmAddRef);
                    __hbm_local = (global::Windows.Win32.Graphics.Gdi.HBITMAP)hbm.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(hbm));
                }
                return new(CreatePatternBrush(__hbm_local), true);
            }
            finally
            {
                if (hbmAddRef)
                    hbm!.DangerousRelease();
            }
        }

        [DllImport("GDI32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Graphics.Gdi.HBRUSH CreatePatternBrush(global::Windows.Win32.Graphics.Gdi.HBITMAP hbm);

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.BOOL ImmDestroyContext(global::Windows.Win32.UI.Input.Ime.HIMC param0);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.BOOL ImmGetConversionStatus(SafeHandle param0, global::Windows.Win32.UI.Input.Ime.IME_CONVERSION_MODE* lpfdwConversion, global::Windows.Win32.UI.Input.Ime.IME_SENTENCE_MODE* lpfdwSentence)
        {
            bool param0AddRef = false;
            try
            {
                global::Windows.Win32.UI.Input.Ime.HIMC __param0_local;
                if (param0 is not null)
                {
                    param0.DangerousAddRef(ref param0AddRef);
                    __param0_local = (global::Windows.Win32.UI.Input.Ime.HIMC)param0.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(param0));
                }
                return ImmGetConversionStatus(__param0_local, lpfdwConversion, lpfdwSentence);
            }
            finally
            {
                if (param0AddRef)
                    param0!.DangerousRelease();
            }
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL ImmGetConversionStatus(global::Windows.Win32.UI.Input.Ime.HIMC param0, [Optional] global::Windows.Win32.UI.Input.Ime.IME_CONVERSION_MODE* lpfdwConversion, [Optional] global::Windows.Win32.UI.Input.Ime.IME_SENTENCE_MODE* lpfdwSentence);

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.HWND ImmGetDefaultIMEWnd(global::Windows.Win32.Foundation.HWND param0);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static ImmDestroyContextSafeHandle ImmGetContext_SafeHandle(global::Windows.Win32.Foundation.HWND param0)
        {
            return new(ImmGetContext(param0), true);
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.UI.Input.Ime.HIMC ImmGetContext(global::Windows.Win32.Foundation.HWND param0);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static ImmDestroyContextSafeHandle ImmAssociateContext(global::Windows.Win32.Foundation.HWND param0, SafeHandle param1)
        {
            bool param1AddRef = false;
            try
            {
                global::Windows.Win32.UI.Input.Ime.HIMC __param1_local;
                if (param1 is not null)
                {
                    param1.DangerousAddRef(ref param1AddRef);
                    __param1_local = (global::Windows.Win32.UI.Input.Ime.HIMC)param1.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(param1));
                }
                return new ImmDestroyContextSafeHandle(ImmAssociateContext(param0, __param1_local), true);
            }
            finally
            {
                if (param1AddRef)
                    param1!.DangerousRelease();
            }
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.UI.Input.Ime.HIMC ImmAssociateContext(global::Windows.Win32.Foundation.HWND param0, global::Windows.Win32.UI.Input.Ime.HIMC param1);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.BOOL ImmReleaseContext(global::Windows.Win32.Foundation.HWND param0, SafeHandle param1)
        {
            bool param1AddRef = false;
            try
            {
                global::Windows.Win32.UI.Input.Ime.HIMC __param1_local;
                if (param1 is not null)
                {
                    param1.DangerousAddRef(ref param1AddRef);
                    __param1_local = (global::Windows.Win32.UI.Input.Ime.HIMC)param1.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(param1));
                }
                return ImmReleaseContext(param0, __param1_local);
            }
            finally
            {
                if (param1AddRef)
                    param1!.DangerousRelease();
            }
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.BOOL ImmReleaseContext(global::Windows.Win32.Foundation.HWND param0, global::Windows.Win32.UI.Input.Ime.HIMC param1);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.BOOL ImmSetCompositionWindow(SafeHandle param0, in global::Windows.Win32.UI.Input.Ime.COMPOSITIONFORM lpCompForm)
        {
            bool param0AddRef = false;
            try
            {
                fixed (global::Windows.Win32.UI.Input.Ime.COMPOSITIONFORM* lpCompFormLocal = &lpCompForm)
                {
                    global::Windows.Win32.UI.Input.Ime.HIMC __param0_local;
                    if (param0 is not null)
                    {
                        param0.DangerousAddRef(ref param0AddRef);
                        __param0_local = (global::Windows.Win32.UI.Input.Ime.HIMC)param0.DangerousGetHandle();
                    }
                    else
                    {
                        throw new ArgumentNullException(nameof(param0));
                    }
                    return ImmSetCompositionWindow(__param0_local, lpCompFormLocal);
                }
            }
            finally
            {
                if (param0AddRef)
                    param0!.DangerousRelease();
            }
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL ImmSetCompositionWindow(global::Windows.Win32.UI.Input.Ime.HIMC param0, global::Windows.Win32.UI.Input.Ime.COMPOSITIONFORM* lpCompForm);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.Foundation.BOOL ImmNotifyIME(SafeHandle param0, global::Windows.Win32.UI.Input.Ime.NOTIFY_IME_ACTION dwAction, global::Windows.Win32.UI.Input.Ime.NOTIFY_IME_INDEX dwIndex, uint dwValue)
        {
            bool param0AddRef = false;
            try
            {
                global::Windows.Win32.UI.Input.Ime.HIMC __param0_local;
                if (param0 is not null)
                {
                    param0.DangerousAddRef(ref param0AddRef);
                    __param0_local = (global::Windows.Win32.UI.Input.Ime.HIMC)param0.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(param0));
                }
                return ImmNotifyIME(__param0_local, dwAction, dwIndex, dwValue);
            }
            finally
            {
                if (param0AddRef)
                    param0!.DangerousRelease();
            }
        }

        [DllImport("IMM32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.BOOL ImmNotifyIME(global::Windows.Win32.UI.Input.Ime.HIMC param0, global::Windows.Win32.UI.Input.Ime.NOTIFY_IME_ACTION dwAction, global::Windows.Win32.UI.Input.Ime.NOTIFY_IME_INDEX dwIndex, uint dwValue);

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL CloseHandle(global::Windows.Win32.Foundation.HANDLE hObject);

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.BOOL FreeLibrary(global::Windows.Win32.Foundation.HMODULE hLibModule);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe FreeLibrarySafeHandle GetModuleHandle(string? lpModuleName)
        {
            fixed (char* lpModuleNameLocal = lpModuleName)
                return new(GetModuleHandle(lpModuleNameLocal), false);
        }

        [DllImport("KERNEL32.dll", EntryPoint = "GetModuleHandleW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.HMODULE GetModuleHandle(global::Windows.Win32.Foundation.PCWSTR lpModuleName);

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        internal static extern global::Windows.Win32.Foundation.BOOL AllocConsole();

        [DllImport("KERNEL32.dll", EntryPoint = "CreateFileMappingW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern unsafe global::Windows.Win32.Foundation.HANDLE CreateFileMapping(global::Windows.Win32.Foundation.HANDLE hFile, [Optional] global::Windows.Win32.Security.SECURITY_ATTRIBUTES* lpFileMappingAttributes, global::Windows.Win32.System.Memory.PAGE_PROTECTION_FLAGS flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, global::Windows.Win32.Foundation.PCWSTR lpName);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static global::Windows.Win32.System.Memory.MEMORY_MAPPED_VIEW_ADDRESS MapViewOfFile(SafeHandle hFileMappingObject, global::Windows.Win32.System.Memory.FILE_MAP dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, nuint dwNumberOfBytesToMap)
        {
            bool hFileMappingObjectAddRef = false;
            try
            {
                global::Windows.Win32.Foundation.HANDLE __hFileMappingObject_local;
                if (hFileMappingObject is not null)
                {
                    hFileMappingObject.DangerousAddRef(ref hFileMappingObjectAddRef);
                    __hFileMappingObject_local = (global::Windows.Win32.Foundation.HANDLE)hFileMappingObject.DangerousGetHandle();
                }
                else
                {
                    throw new ArgumentNullException(nameof(hFileMappingObject));
                }
                return MapViewOfFile(__hFileMappingObject_local, dwDesiredAccess, dwFileOffsetHigh, dwFileOffsetLow, dwNumberOfBytesToMap);
            }
            finally
            {
                if (hFileMappingObjectAddRef)
                    hFileMappingObject!.DangerousRelease();
            }
        }

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.System.Memory.MEMORY_MAPPED_VIEW_ADDRESS MapViewOfFile(global::Windows.Win32.Foundation.HANDLE hFileMappingObject, global::Windows.Win32.System.Memory.FILE_MAP dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, nuint dwNumberOfBytesToMap);

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern global::Windows.Win32.Foundation.BOOL UnmapViewOfFile(global::Windows.Win32.System.Memory.MEMORY_MAPPED_VIEW_ADDRESS lpBaseAddress);

        [DllImport("KERNEL32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows6.0.6000")]
        internal static extern unsafe uint GetSystemFirmwareTable(global::Windows.Win32.System.SystemInformation.FIRMWARE_TABLE_PROVIDER FirmwareTableProviderSignature, uint FirmwareTableID, [Optional] byte* pFirmwareTableBuffer, uint BufferSize);

        [SupportedOSPlatform("windows6.0.6000")]
        internal static unsafe uint GetSystemFirmwareTable(global::Windows.Win32.System.SystemInformation.FIRMWARE_TABLE_PROVIDER FirmwareTableProviderSignature, uint FirmwareTableID, Span<byte> pFirmwareTableBuffer)
        {
            fixed (byte* pFirmwareTableBufferLocal = pFirmwareTableBuffer)
            {
                return GetSystemFirmwareTable(FirmwareTableProviderSignature, FirmwareTableID, pFirmwareTableBufferLocal, (uint)pFirmwareTableBuffer.Length);
            }
        }

        internal static global::Windows.Win32.Foundation.LPARAM MAKELPARAM(ushort l, ushort h) => (global::Windows.Win32.Foundation.LPARAM)(nint)MAKELONG(l, h);

        internal static uint MAKELONG(ushort a, ushort b) => (uint)(a | (b << 16));

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.HRESULT SHOpenFolderAndSelectItems(in global::Windows.Win32.UI.Shell.Common.ITEMIDLIST pidlFolder, uint cidl, global::Windows.Win32.UI.Shell.Common.ITEMIDLIST** apidl, uint dwFlags)
        {
            fixed (global::Windows.Win32.UI.Shell.Common.ITEMIDLIST* pidlFolderLocal = &pidlFolder)
            {
                return SHOpenFolderAndSelectItems(pidlFolderLocal, cidl, apidl, dwFlags);
            }
        }

        [DllImport("SHELL32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern unsafe global::Windows.Win32.Foundation.HRESULT SHOpenFolderAndSelectItems(global::Windows.Win32.UI.Shell.Common.ITEMIDLIST* pidlFolder, uint cidl, [Optional] global::Windows.Win32.UI.Shell.Common.ITEMIDLIST** apidl, uint dwFlags);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.HRESULT SHParseDisplayName(string pszName, global::Windows.Win32.System.Com.IBindCtx pbc, out global::Windows.Win32.UI.Shell.Common.ITEMIDLIST* ppidl, uint sfgaoIn, uint* psfgaoOut)
        {
            fixed (global::Windows.Win32.UI.Shell.Common.ITEMIDLIST** ppidlLocal = &ppidl)
            fixed (char* pszNameLocal = pszName)
            {
                return SHParseDisplayName(pszNameLocal, pbc, ppidlLocal, sfgaoIn, psfgaoOut);
            }
        }

        [DllImport("SHELL32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern unsafe global::Windows.Win32.Foundation.HRESULT SHParseDisplayName(global::Windows.Win32.Foundation.PCWSTR pszName, global::Windows.Win32.System.Com.IBindCtx pbc, global::Windows.Win32.UI.Shell.Common.ITEMIDLIST** ppidl, uint sfgaoIn, [Optional] uint* psfgaoOut);

        [SupportedOSPlatform("windows5.1.2600")]
        [OverloadResolutionPriority(1)]
        internal static unsafe int StrCmpLogical(string psz1, string psz2)
        {
            fixed (char* psz2Local = psz2)
            fixed (char* psz1Local = psz1)
            {
                return StrCmpLogical(psz1Local, psz2Local);
            }
        }

        [DllImport("SHLWAPI.dll", EntryPoint = "StrCmpLogicalW", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.1.2600")]
        internal static extern int StrCmpLogical(global::Windows.Win32.Foundation.PCWSTR psz1, global::Windows.Win32.Foundation.PCWSTR psz2);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL DestroyMenu(global::Windows.Win32.UI.WindowsAndMessaging.HMENU hMenu);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.HWND CreateWindowEx(global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_EX_STYLE dwExStyle, string lpClassName, string lpWindowName, global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_STYLE dwStyle, int X, int Y, int nWidth, int nHeight, global::Windows.Win32.Foundation.HWND hWndParent, SafeHandle hMenu, SafeHandle hInstance, void* lpParam)
        {
            bool hMenuAddRef = false;
            bool hInstanceAddRef = false;
            try
            {
                fixed (char* lpWindowNameLocal = lpWindowName)
                fixed (char* lpClassNameLocal = lpClassName)
                {
                    global::Windows.Win32.UI.WindowsAndMessaging.HMENU __hMenu_local;
                    if (hMenu is not null)
                    {
                        hMenu.DangerousAddRef(ref hMenuAddRef);
                        __hMenu_local = (global::Windows.Win32.UI.WindowsAndMessaging.HMENU)hMenu.DangerousGetHandle();
                    }
                    else
                    {
                        __hMenu_local = (global::Windows.Win32.UI.WindowsAndMessaging.HMENU)new IntPtr(0);
                    }
                    global::Windows.Win32.Foundation.HINSTANCE __hInstance_local;
                    if (hInstance is not null)
                    {
                        hInstance.DangerousAddRef(ref hInstanceAddRef);
                        __hInstance_local = (global::Windows.Win32.Foundation.HINSTANCE)hInstance.DangerousGetHandle();
                    }
                    else
                    {
                        __hInstance_local = (global::Windows.Win32.Foundation.HINSTANCE)new IntPtr(0);
                    }
                    return CreateWindowEx(dwExStyle, lpClassNameLocal, lpWindowNameLocal, dwStyle, X, Y, nWidth, nHeight, hWndParent, __hMenu_local, __hInstance_local, lpParam);
                }
            }
            finally
            {
                if (hMenuAddRef)
                    hMenu!.DangerousRelease();
                if (hInstanceAddRef)
                    hInstance!.DangerousRelease();
            }
        }

        [DllImport("USER32.dll", EntryPoint = "CreateWindowExW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.HWND CreateWindowEx(global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_EX_STYLE dwExStyle, global::Windows.Win32.Foundation.PCWSTR lpClassName, global::Windows.Win32.Foundation.PCWSTR lpWindowName, global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_STYLE dwStyle, int X, int Y, int nWidth, int nHeight, global::Windows.Win32.Foundation.HWND hWndParent, global::Windows.Win32.UI.WindowsAndMessaging.HMENU hMenu, global::Windows.Win32.Foundation.HINSTANCE hInstance, [Optional] void* lpParam);

        [DllImport("USER32.dll", EntryPoint = "DefWindowProcW", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.LRESULT DefWindowProc(global::Windows.Win32.Foundation.HWND hWnd, uint Msg, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL DestroyIcon(global::Windows.Win32.UI.WindowsAndMessaging.HICON hIcon);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL DestroyCursor(global::Windows.Win32.UI.WindowsAndMessaging.HCURSOR hCursor);

        [DllImport("USER32.dll", EntryPoint = "RegisterClassExW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern ushort RegisterClassEx(in global::Windows.Win32.UI.WindowsAndMessaging.WNDCLASSEXW param0);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL DestroyWindow(global::Windows.Win32.Foundation.HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.HWND GetParent(global::Windows.Win32.Foundation.HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Graphics.Gdi.HBRUSH GetSysColorBrush(global::Windows.Win32.Graphics.Gdi.SYS_COLOR_INDEX nIndex);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static DeleteObjectSafeHandle GetSysColorBrush_SafeHandle(global::Windows.Win32.Graphics.Gdi.SYS_COLOR_INDEX nIndex)
        {
            return new(GetSysColorBrush(nIndex), true);
        }

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL SetWindowPos(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.Foundation.HWND hWndInsertAfter, int X, int Y, int cx, int cy, global::Windows.Win32.UI.WindowsAndMessaging.SET_WINDOW_POS_FLAGS uFlags);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.BOOL GetWindowRect(global::Windows.Win32.Foundation.HWND hWnd, out global::Windows.Win32.Foundation.RECT lpRect)
        {
            fixed (global::Windows.Win32.Foundation.RECT* lpRectLocal = &lpRect)
            {
                return GetWindowRect(hWnd, lpRectLocal);
            }
        }

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL GetWindowRect(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.Foundation.RECT* lpRect);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL UpdateWindow(global::Windows.Win32.Foundation.HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL ShowWindow(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.SHOW_WINDOW_CMD nCmdShow);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows6.0.6000")]
        internal static extern global::Windows.Win32.Foundation.BOOL AddClipboardFormatListener(global::Windows.Win32.Foundation.HWND hwnd);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows6.0.6000")]
        internal static extern global::Windows.Win32.Foundation.BOOL RemoveClipboardFormatListener(global::Windows.Win32.Foundation.HWND hwnd);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.HWND FindWindow(string? lpClassName, string? lpWindowName)
        {
            fixed (char* lpWindowNameLocal = lpWindowName)
            fixed (char* lpClassNameLocal = lpClassName)
            {
                return FindWindow(lpClassNameLocal, lpWindowNameLocal);
            }
        }

        [DllImport("USER32.dll", EntryPoint = "FindWindowW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.HWND FindWindow(global::Windows.Win32.Foundation.PCWSTR lpClassName, global::Windows.Win32.Foundation.PCWSTR lpWindowName);

        [DllImport("USER32.dll", EntryPoint = "SendMessageW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.LRESULT SendMessage(global::Windows.Win32.Foundation.HWND hWnd, uint Msg, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL SetForegroundWindow(global::Windows.Win32.Foundation.HWND hWnd);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows6.0.6000")]
        internal static extern global::Windows.Win32.Foundation.BOOL RegisterHotKey(global::Windows.Win32.Foundation.HWND hWnd, int id, global::Windows.Win32.UI.Input.KeyboardAndMouse.HOT_KEY_MODIFIERS fsModifiers, uint vk);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL UnregisterHotKey(global::Windows.Win32.Foundation.HWND hWnd, int id);

        [DllImport("USER32.dll", EntryPoint = "GetWindowLongW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern int GetWindowLong(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX nIndex);

        [DllImport("USER32.dll", EntryPoint = "SetWindowLongW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern int SetWindowLong(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.WINDOW_LONG_PTR_INDEX nIndex, int dwNewLong);

        [DllImport("USER32.dll", EntryPoint = "PostMessageW", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL PostMessage(global::Windows.Win32.Foundation.HWND hWnd, uint Msg, global::Windows.Win32.Foundation.WPARAM wParam, global::Windows.Win32.Foundation.LPARAM lParam);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL InvalidateRect(global::Windows.Win32.Foundation.HWND hWnd, [Optional] global::Windows.Win32.Foundation.RECT* lpRect, global::Windows.Win32.Foundation.BOOL bErase);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL RedrawWindow(global::Windows.Win32.Foundation.HWND hWnd, [Optional] global::Windows.Win32.Foundation.RECT* lprcUpdate, global::Windows.Win32.Graphics.Gdi.HRGN hrgnUpdate, global::Windows.Win32.Graphics.Gdi.REDRAW_WINDOW_FLAGS flags);

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL MoveWindow(global::Windows.Win32.Foundation.HWND hWnd, int X, int Y, int nWidth, int nHeight, global::Windows.Win32.Foundation.BOOL bRepaint);

        [SupportedOSPlatform("windows5.0")]
        [OverloadResolutionPriority(1)]
        internal static unsafe global::Windows.Win32.Foundation.BOOL GetWindowPlacement(global::Windows.Win32.Foundation.HWND hWnd, ref global::Windows.Win32.UI.WindowsAndMessaging.WINDOWPLACEMENT lpwndpl)
        {
            fixed (global::Windows.Win32.UI.WindowsAndMessaging.WINDOWPLACEMENT* lpwndplLocal = &lpwndpl)
            {
                return GetWindowPlacement(hWnd, lpwndplLocal);
            }
        }

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL GetWindowPlacement(global::Windows.Win32.Foundation.HWND hWnd, global::Windows.Win32.UI.WindowsAndMessaging.WINDOWPLACEMENT* lpwndpl);

        [DllImport("USER32.dll", ExactSpelling = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.HWND GetForegroundWindow();

        [DllImport("USER32.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern global::Windows.Win32.Foundation.BOOL SetLayeredWindowAttributes(global::Windows.Win32.Foundation.HWND hwnd, global::Windows.Win32.Foundation.COLORREF crKey, byte bAlpha, global::Windows.Win32.UI.WindowsAndMessaging.LAYERED_WINDOW_ATTRIBUTES_FLAGS dwFlags);

        [SupportedOSPlatform("windows5.0")]
        internal static unsafe global::Windows.Win32.Foundation.BOOL InternetGetConnectedState(out global::Windows.Win32.Networking.WinInet.INTERNET_CONNECTION lpdwFlags)
        {
            fixed (global::Windows.Win32.Networking.WinInet.INTERNET_CONNECTION* lpdwFlagsLocal = &lpdwFlags)
            {
                return InternetGetConnectedState(lpdwFlagsLocal, 0);
            }
        }

        [DllImport("WININET.dll", ExactSpelling = true, SetLastError = true)]
        [DefaultDllImportSearchPaths(DllImportSearchPath.System32)]
        [SupportedOSPlatform("windows5.0")]
        internal static extern unsafe global::Windows.Win32.Foundation.BOOL InternetGetConnectedState(global::Windows.Win32.Networking.WinInet.INTERNET_CONNECTION* lpdwFlags, uint dwReserved);
    }
}
