/*
 * Event handlers switch Windows between the light and dark theme files in the Windows directory,
 * either by shell-opening the theme file or by calling ApplyTheme on a COM theme manager object.
 * Some variants also rewrite the taskbar accent registry value around the call, or follow it with
 * a taskbar refresh. The refresh helpers act on the shell from outside: they toggle the taskbar's
 * app-bar state, send setting-change notifications, sweep the tray window with synthetic mouse
 * moves, walk open shell windows through late-bound COM, or send Ctrl+Esc keystrokes. Every
 * handler runs synchronously on the UI thread, and the only state they share is the per-user
 * Personalize registry key.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace ChangeThemeTest
{
    public partial class Form1 : Form
    {
        #region "Dll imports"

        /// <summary>
        /// Passes the struct by reference so the shell can read and write it; only GetTaskbarState
        /// uses the returned value.
        /// </summary>
        [DllImport("shell32.dll")]
        static extern UInt32 SHAppBarMessage(UInt32 dwMessage, ref APPBARDATA pData);

        /// <summary>
        /// Used only by RefreshWindowsExplorer, which passes zero item pointers and does not check
        /// the result.
        /// </summary>
        [DllImport("Shell32.dll")]
        private static extern int SHChangeNotify(int eventId, int flags, IntPtr item1, IntPtr item2);

        /// <summary>
        /// For a window on another thread this queues the message and returns without waiting; with
        /// CharSet.Auto the string lParam is marshalled as a wide-character pointer.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern bool SendNotifyMessage(IntPtr hWnd, uint Msg, IntPtr wParam, string lParam);

        /// <summary>
        /// A null window name matches any title, so only the class name decides; IntPtr.Zero comes
        /// back when no window matches.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string strClassName, string strWindowName);

        #endregion "Dll imports"

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Contains information about the tray
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct APPBARDATA
        {
            /// <summary>
            /// Both helpers fill this from Marshal.SizeOf before sending. With sequential layout,
            /// adding or reordering fields changes what the shell reads.
            /// </summary>
            public UInt32 cbSize;
            public IntPtr hWnd;
            public UInt32 uCallbackMessage;
            public UInt32 uEdge;
            public RECT rc;
            /// <summary>
            /// Carries the message argument: the state flags for SetState, or 1 or 0 for Activate.
            /// </summary>
            public Int32 lParam;
        }


        /// <summary>
        /// Messages
        /// </summary>
        enum AppBarMessages
        {
            /// <summary>
            /// Values follow declaration order starting at zero, so Activate is 6 and SetState is
            /// 10; inserting or reordering names changes the message that is actually sent.
            /// </summary>
            New, Remove, QueryPos, SetPos, GetState, GetTaskBarPos, Activate, GetAutoHideBar, SetAutoHideBar, WindowPosChanged, SetState
        }


        /// <summary>
        /// States
        /// </summary>
        enum AppBarStates
        {
            None = 0x00,
            /// <summary>
            /// Flags combine by OR, so AutoHide | AlwaysOnTop gives 3, the value that btn_dark5 and
            /// btn_light5 send first.
            /// </summary>
            AutoHide = 0x01,
            AlwaysOnTop = 0x02
        }

        /// <summary>
        /// Builds a fresh APPBARDATA on each call and sends SetState to the taskbar window with the
        /// flags as lParam, so nothing is kept between calls.
        /// </summary>
        private static void SetTaskbarState(AppBarStates option)
        {
            var msgData = new APPBARDATA();
            msgData.cbSize = (UInt32)Marshal.SizeOf(msgData);
            // The taskbar window is looked up again on every call instead of being cached.
            msgData.hWnd = FindWindow("Shell_TrayWnd", null);
            msgData.lParam = (Int32)(option);
            SHAppBarMessage((UInt32)AppBarMessages.SetState, ref msgData);
        }

        /// <summary>
        /// Uses the same setup as SetTaskbarState but sends GetState, and returns the taskbar's
        /// current state flags.
        /// </summary>
        private static AppBarStates GetTaskbarState()
        {
            var msgData = new APPBARDATA();
            msgData.cbSize = (UInt32)Marshal.SizeOf(msgData);
            msgData.hWnd = FindWindow("Shell_TrayWnd", null);
            return (AppBarStates)SHAppBarMessage((UInt32)AppBarMessages.GetState, ref msgData);
        }

        /// <summary>
        /// Uses the same setup as SetTaskbarState but sends Activate, with lParam 1 for true and 0
        /// for false.
        /// </summary>
        private static void SetTaskbarActivate(bool option)
        {
            var msgData = new APPBARDATA();
            msgData.cbSize = (UInt32)Marshal.SizeOf(msgData);
            msgData.hWnd = FindWindow("Shell_TrayWnd", null);
            msgData.lParam = option ? 1 : 0;
            SHAppBarMessage((UInt32)AppBarMessages.Activate, ref msgData);
        }


        /// <summary>
        /// These constants are for the Microsoft.Win32.Registry key that controls if the Light or Dark theme is set for apps and Windows.
        /// <para></para>
        /// Light = 1;
        /// Dark = 0;
        /// <para></para>
        /// The place where this key is stored.
        /// </summary>
        private const string Reg_DarkMode_key = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        /// <summary>
        /// This controls the theme for Windows only.
        /// </summary>
        private const string Reg_DarkMode_system_value = "SystemUsesLightTheme";
        /// <summary>
        /// This controls the theme for apps only.
        /// </summary>
        private const string Reg_DarkMode_app_value = "AppsUseLightTheme";
        /// <summary>
        /// This controls the Windows taskbar accent. Currently this is under the Transparency effects setting.
        /// </summary>
        private const string Reg_DarkMode_taskbarAccent_value = "ColorPrevalence";


        /// <summary>
        /// Light theme for the Windows taskbar.
        /// </summary>
        private void btn_light_Click(object sender, EventArgs e)
        {
            // Apply the Light theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "aero.theme");
            // When the theme file is missing the handler does nothing. Path.Combine throws if the
            // windir variable is unset.
            if (System.IO.File.Exists(filePath))
            {
                // In .NET Framework, Process.Start uses shell execution, so Windows opens the
                // .theme file with its registered handler; the call returns once that process
                // starts, not when the theme has been applied.
                System.Diagnostics.Process.Start(filePath);
            }
        }

        /// <summary>
        /// Dark theme for the Windows taskbar.
        /// </summary>
        private void btn_dark_Click(object sender, EventArgs e)
        {
            // Apply the Dark theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "dark.theme");
            if (System.IO.File.Exists(filePath))
            {
                System.Diagnostics.Process.Start(filePath);
            }
        }

        /// <summary>
        /// Dark theme for the Windows taskbar.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_dark2_Click(object sender, EventArgs e)
        {
            // Apply the Dark theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "dark.theme");
            if (System.IO.File.Exists(filePath))
            {
                // Creating ThemeManagerClass instantiates the COM class from its Guid. ApplyTheme
                // runs on the UI thread, and any COM failure surfaces as an exception that this
                // handler does not catch.
                new ThemeManagerClass().ApplyTheme(filePath);
            }
        }

        /// <summary>
        /// Light theme for the Windows taskbar.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_light2_Click(object sender, EventArgs e)
        {
            // Apply the Light theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "aero.theme");
            if (System.IO.File.Exists(filePath))
            {
                new ThemeManagerClass().ApplyTheme(filePath);
            }
        }


        /// <summary>
        /// Dark theme for the Windows taskbar.
        /// <para></para>
        /// Uses accent coloured taskbar instead of dark coloured.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_dark3_Click(object sender, EventArgs e)
        {
            // Apply the Dark theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "dark.theme");
            if (System.IO.File.Exists(filePath))
            {
                // Registry.SetValue creates the key if it is missing and stores the int as a
                // DWORD, so the theme is applied while the value is 1.
                Registry.SetValue(Reg_DarkMode_key, Reg_DarkMode_taskbarAccent_value, 1);

                // A condition that is never true makes SpinUntil wait out its whole 200 ms
                // timeout, which blocks the UI thread on each side of ApplyTheme.
                SpinWait.SpinUntil(() => false, 200);
                new ThemeManagerClass().ApplyTheme(filePath);
                // After the second wait, 0 is written back, so the value ends at 0 whatever it
                // held before the click.
                SpinWait.SpinUntil(() => false, 200);

                // Reset taskbar to transparent.
                Registry.SetValue(Reg_DarkMode_key, Reg_DarkMode_taskbarAccent_value, 0);
            }
        }

        /// <summary>
        /// Light theme for the Windows taskbar.
        /// <para></para>
        /// Uses accent coloured taskbar instead of dark coloured.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_light3_Click(object sender, EventArgs e)
        {
            // Apply the Light theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "aero.theme");
            if (System.IO.File.Exists(filePath))
            {
                Registry.SetValue(Reg_DarkMode_key, Reg_DarkMode_taskbarAccent_value, 1);

                // Same sequence as btn_dark3_Click but with aero.theme; the two waits add about
                // 400 ms to each click.
                SpinWait.SpinUntil(() => false, 200);
                new ThemeManagerClass().ApplyTheme(filePath);
                SpinWait.SpinUntil(() => false, 200);

                // Reset taskbar to transparent.
                Registry.SetValue(Reg_DarkMode_key, Reg_DarkMode_taskbarAccent_value, 0);
            }
        }


        /// <summary>
        /// Dark theme check if this happens to fix.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_dark4_Click(object sender, EventArgs e)
        {
            // Apply the Dark theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "dark.theme");
            if (System.IO.File.Exists(filePath))
            {
                new ThemeManagerClass().ApplyTheme(filePath);
                // Calls the Send Win key handler directly. That handler ignores its arguments, so
                // null sender and event args are fine, and the keystrokes are queued as soon as
                // ApplyTheme returns.
                btn_refresh3_Click(null, null);
            }
        }

        /// <summary>
        /// Light theme check if this happens to fix.
        /// <para></para>
        /// Uses Com to ApplyTheme.
        /// </summary>
        private void btn_light4_Click(object sender, EventArgs e)
        {
            // Apply the Light theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "aero.theme");
            if (System.IO.File.Exists(filePath))
            {
                new ThemeManagerClass().ApplyTheme(filePath);
                btn_refresh3_Click(null, null);
            }
        }


        /// <summary>
        /// Dark theme for the Windows taskbar.
        /// </summary>
        private void btn_dark5_Click(object sender, EventArgs e)
        {
            // Apply the Dark theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "dark.theme");
            if (System.IO.File.Exists(filePath))
            {
                new ThemeManagerClass().ApplyTheme(filePath);


                // Refreshes the Windows tray (System Tray or taskbar in some cases). 
                // Made to prevent theme mismatch showing on taskbar buttons and notifications.
                AppBarStates taskbarState = GetTaskbarState();
                SetTaskbarState(AppBarStates.AutoHide | AppBarStates.AlwaysOnTop);
                // Sends 3 and then the state read before, so the taskbar is left with the state it
                // had before the click.
                SetTaskbarState(taskbarState);
            }
        }

        /// <summary>
        /// Light theme for the Windows taskbar.
        /// </summary>
        private void btn_light5_Click(object sender, EventArgs e)
        {
            // Apply the Light theme file.
            string filePath = System.IO.Path.Combine(Environment.GetEnvironmentVariable("windir"), "Resources", "Themes", "aero.theme");
            if (System.IO.File.Exists(filePath))
            {
                new ThemeManagerClass().ApplyTheme(filePath);


                // Refreshes the Windows tray (System Tray or taskbar in some cases). 
                // Made to prevent theme mismatch showing on taskbar buttons and notifications.
                AppBarStates taskbarState = GetTaskbarState();
                SetTaskbarState(AppBarStates.AutoHide | AppBarStates.AlwaysOnTop);
                SetTaskbarState(taskbarState);
            }
        }


        /// <summary>
        /// Refreshes the Windows tray (System Tray or taskbar in some cases).
        /// </summary>
        private static void RefreshWindowsExplorer()
        {
            // Sends one shell change notification with no item pointers before the per-window
            // refresh.
            SHChangeNotify(0x08000000, 0x1000, IntPtr.Zero, IntPtr.Zero);

            // We will now loop through all explorer shell windows
            // by making use of ShellWindows COM class
            // and call Refresh on each one.
            Type type = Type.GetTypeFromCLSID(
            new Guid(@"13709620-C279-11CE-A49E-444553540000"), true);
            // Type.GetTypeFromCLSID with throwOnError true throws if the class is not registered;
            // the catch in btn_refresh1_Click then shows that message.
            object shell = Activator.CreateInstance(type);

            // No interop interface is declared for this object, so every member is reached
            // late-bound through InvokeMember; here Windows is called as a method with no
            // arguments.
            object windows = type.InvokeMember("Windows",
            System.Reflection.BindingFlags.InvokeMethod, null,
            shell, new object[] { });

            // get interator
            Type t = windows.GetType();
            // Count is read only once, so windows that open or close during the loop are not taken
            // into account; Item is called with zero-based indexes.
            int count = (int)t.InvokeMember("Count",
            System.Reflection.BindingFlags.GetProperty,
            null, windows, null);

            // loop through ShellWindows results
            for (int i = 0; i < count; i++)
            {
                // get shell window
                object item = t.InvokeMember("Item",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, windows, new object[] { i });

                Type itemType = item.GetType();
                string name = (string)itemType.InvokeMember("Name",
                    System.Reflection.BindingFlags.GetProperty,
                    null, item, null);

                // The comparison is ordinal and case-sensitive, so only windows whose Name is
                // exactly this string are refreshed and all others are skipped.
                if (name == "Windows Explorer")
                {
                    // refresh the window
                    itemType.InvokeMember("Refresh",
                    System.Reflection.BindingFlags.InvokeMethod,
                    null, item, null);
                }
            }
        }

        /// <summary>
        /// Refreshes the Windows tray (System Tray or taskbar in some cases).
        /// </summary>
        private void btn_refresh1_Click(object sender, EventArgs e)
        {
            try
            {
                // When no process has this name the array is empty, and the loop below does
                // nothing.
                Process[] Taskbars = Process.GetProcessesByName("explorer");

                if (Taskbars != null && Taskbars.Length > 0)
                {
                    for (int i = 0; i < Taskbars.Length; i++)
                    {
                        // Discards the cached information about the process.
                        Taskbars[i].Refresh();
                    }
                }

                // The shell-window refresh runs only if the user answers Yes in this modal box.
                if (MessageBox.Show("Use RefreshWindowsExplorer()?", "", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    RefreshWindowsExplorer();
                }
            }
            catch (Exception ex)
            {
                // An exception from the process lookup or from any of the late-bound COM calls is
                // shown as a message instead of ending the app.
                MessageBox.Show(ex.Message);
            }
        }


        /// <summary>
        /// Refreshes the Windows tray (System Tray or taskbar in some cases).
        /// </summary>
        private void btn_refresh2_Click(object sender, EventArgs e)
        {
            // Send refresh notification to the desktop
            IntPtr hwnd_desktop = new IntPtr(0x0000FFFF);
            // Both notifications send the same message with the string TraySettings: the first to
            // the fixed handle above, the second to the taskbar window found by class name.
            uint wm_settingchange = 0x1A;
            SendNotifyMessage(hwnd_desktop, wm_settingchange, IntPtr.Zero, "TraySettings");

            // Send refresh notification to the Windows Tray so the icons smoothly appear
            IntPtr hwnd_tray = FindWindow("Shell_TrayWnd", null);
            SendNotifyMessage(hwnd_tray, wm_settingchange, IntPtr.Zero, "TraySettings");


            // The handle is shown as a number. Each message box is modal, so RefreshTrayArea
            // starts only after this one is closed.
            MessageBox.Show($"SendNotifyMessage to {hwnd_tray}");

            RefreshTrayArea(hwnd_tray);

            MessageBox.Show($"RefreshTrayArea({hwnd_tray})");
        }

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint msg, int wParam, int lParam);

        /// <summary>
        /// Four ints in native rectangle order. GetClientRect sets left and top to 0, and right and
        /// bottom to the client width and height.
        /// </summary>
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// Call this function to refresh the Windows tray buttons state
        /// </summary>
        private static void RefreshTrayArea(IntPtr windowHandle)
        {
            RECT rect;
            GetClientRect(windowHandle, out rect);

            // The loops visit every fifth pixel of the client area. For a 1920 by 40 area that is
            // 384 columns by 8 rows, or 3072 SendMessage calls.
            for (int x = 0; x < rect.right; x += 5)
            {
                for (int y = 0; y < rect.bottom; y += 5)
                {
                    // lParam holds y in the high word and x in the low word, so x = 10 and y = 20
                    // give (20 << 16) + 10 = 1310730; SendMessage waits for each message to be
                    // processed.
                    SendMessage(windowHandle, 512, 0, (y << 16) + x); //512 = WM_MOUSEMOVE
                }
            }
        }


        /// <summary>
        /// Toggles the Start menu twice so it opens and closes again.
        /// <para></para>
        /// Sends Ctrl+Esc twice.
        /// </summary>
        private void btn_refresh3_Click(object sender, EventArgs e)
        {
            // Open and close the Start menu so that taskbar would resample the transparency?
            System.Windows.Forms.SendKeys.Send("^({ESC})^({ESC})");
        }


        #region "Com"

        /// <summary>
        /// Using interface charesteristics that can interact with COM for use in ApplyTheme.
        /// </summary>
        [ComImport]
        [Guid("0646EBBE-C1B7-4045-8FD0-FFD65D3FC792")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IThemeManager
        {
            /// <summary>
            /// On an IUnknown-based interface the runtime calls members by vtable slot in
            /// declaration order, so CurrentTheme must stay before ApplyTheme; the DispId values
            /// play no part in these calls.
            /// </summary>
            [DispId(1610678272)]
            ITheme CurrentTheme
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [return: MarshalAs(UnmanagedType.Interface)]
                get;
            }

            /// <summary>
            /// The handlers pass a full path built from the windir variable, marshalled as a BSTR.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            void ApplyTheme([In][MarshalAs(UnmanagedType.BStr)] string bstrThemePath);
        }


        /// <summary>
        /// Using interface charesteristics that can interact with COM for use in ApplyTheme.
        /// </summary>
        [ComImport]
        [Guid("D23CC733-5522-406D-8DFB-B3CF5EF52A71")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface ITheme
        {
            /// <summary>
            /// As in IThemeManager, the order of these two getters fixes their vtable slots.
            /// </summary>
            [DispId(1610678272)]
            string DisplayName
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [return: MarshalAs(UnmanagedType.BStr)]
                get;
            }

            [DispId(1610678273)]
            string VisualStyle
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [return: MarshalAs(UnmanagedType.BStr)]
                get;
            }
        }


        /// <summary>
        /// Using interface charesteristics that can interact with COM for use in ApplyTheme.
        /// </summary>
        [CoClass(typeof(ThemeManagerClass))]
        [Guid("C04B329E-5823-4415-9C93-BA44688947B0")]
        [ComImport]
        public interface ThemeManager : IThemeManager
        {
        }

        /// <summary>
        /// Using interface charesteristics that can interact with COM for use in ApplyTheme.
        /// </summary>
        [TypeLibType(TypeLibTypeFlags.FCanCreate)]
        [ClassInterface(ClassInterfaceType.None)]
        [Guid("C04B329E-5823-4415-9C93-BA44688947B0")]
        [ComImport]
        public class ThemeManagerClass : IThemeManager, ThemeManager
        {
            /// <summary>
            /// These extern members are supplied by the COM object at run time. Each handler
            /// creates a new instance, makes one call and drops it.
            /// </summary>
            [MethodImpl(MethodImplOptions.InternalCall)]
            public virtual extern void ApplyTheme([In][MarshalAs(UnmanagedType.BStr)] string bstrThemePath);

            [DispId(1610678272)]
            public virtual extern ITheme CurrentTheme
            {
                [MethodImpl(MethodImplOptions.InternalCall)]
                [return: MarshalAs(UnmanagedType.Interface)]
                get;
            }
        }

        #endregion "Com"

    }
}
