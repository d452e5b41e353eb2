/*
 * Brings another running process with this program's name to the front, restoring its main window
 * first when it is minimized; only the first such process that has a main window is used, and
 * nothing happens when none has one.
 */
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Belbeza.Desktop;

/// <summary>Uma segunda abertura do BELBEZA traz a janela que já está aberta para a frente.</summary>
internal static class SingleInstance
{
    const int SW_RESTORE = 9;

    public static void FocusRunning()
    {
        using var me = Process.GetCurrentProcess();
        foreach (var other in Process.GetProcessesByName(me.ProcessName))
        {
            // Every process returned is disposed, whether it is skipped or brought to the front.
            using (other)
            {
                if (other.Id == me.Id) continue;
                IntPtr window = other.MainWindowHandle;
                // A process without a main window is passed over, and the search goes on.
                if (window == IntPtr.Zero) continue;
                // SW_RESTORE is the Win32 show command that un-minimizes a window.
                if (IsIconic(window)) ShowWindow(window, SW_RESTORE);
                SetForegroundWindow(window);
                return;
            }
        }
    }

    [DllImport("user32.dll", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll", ExactSpelling = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool IsIconic(IntPtr hWnd);
}
