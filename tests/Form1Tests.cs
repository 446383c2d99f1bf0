/*
 * Clicks Form1's buttons as a user would and reads what the Windows-shell stand-ins recorded
 * (STANDIN_LOG) and Mono's registry. Run through stubs/with-standins under Xvfb.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChangeThemeTest.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own form and its own empty
    /// log file, and Dispose closes both. Tests share environment variables, the registry and the X
    /// display, which is why parallel runs are turned off for the assembly.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// Used only by Taskbar, which turns the handle into the number that the expected log lines
        /// contain.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        static extern IntPtr FindWindow(string strClassName, string strWindowName);

        [DllImport("libX11.so.6")]
        static extern IntPtr XOpenDisplay(string name);

        [DllImport("libX11.so.6")]
        static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);

        [DllImport("libX11.so.6")]
        static extern int XCloseDisplay(IntPtr display);

        const string PersonalizeKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

        /// <summary>
        /// GetTempFileName creates the file empty, so Log() returns no lines until something writes
        /// to it.
        /// </summary>
        readonly string log = Path.GetTempFileName();
        /// <summary>
        /// Captured before any test runs so that Dispose can restore it after
        /// ThemeButtonsDoNothingWithoutThemeFile points it elsewhere. ThemePath also keeps using
        /// this captured value.
        /// </summary>
        readonly string windir = Environment.GetEnvironmentVariable("windir");
        readonly Form1 form = new Form1();

        public Form1Tests()
        {
            // Set before any click, so whatever the buttons run writes to this test's log file.
            Environment.SetEnvironmentVariable("STANDIN_LOG", log);
            form.Show();
            // Lets the form handle the messages queued by Show before a test starts clicking.
            Application.DoEvents();
        }

        public void Dispose()
        {
            form.Close();
            Environment.SetEnvironmentVariable("windir", windir);
            File.Delete(log);
        }

        /// <summary>
        /// Gives the form the keyboard focus, as a window manager does when the user clicks it
        /// (Xvfb runs none), and returns the keys that reach the form from then on.
        /// </summary>
        List<Keys> KeysReachingForm()
        {
            var keys = new List<Keys>();
            // KeyPreview routes key events to the form before the focused child control, so keys
            // still get recorded when a button has the focus.
            form.KeyPreview = true;
            form.KeyDown += (s, e) => keys.Add(e.KeyData);
            // Passing null makes Xlib use the DISPLAY variable, which is the Xvfb server.
            var display = XOpenDisplay(null);
            XSetInputFocus(display, form.Handle, 1, IntPtr.Zero);
            // Closing the connection flushes the focus request to the server. The returned list
            // fills later, while WaitFor pumps messages.
            XCloseDisplay(display);
            return keys;
        }

        /// <summary>
        /// Two Ctrl+Esc presses as they reach the form under Mono, whose X11 SendKeys has no key
        /// code for {ESC}: Escape arrives as a key without a code, with Ctrl held.
        /// </summary>
        static readonly Keys[] CtrlEscTwice = { Keys.ControlKey | Keys.Control, Keys.Control, Keys.ControlKey | Keys.Control, Keys.Control };

        string ThemePath(string file) => Path.Combine(windir, "Resources", "Themes", file);

        /// <summary>
        /// Converted to long so it formats as a plain decimal number, as in the expected log lines.
        /// It is zero if no such window exists.
        /// </summary>
        long Taskbar => FindWindow("Shell_TrayWnd", null).ToInt64();

        string[] Log() => File.ReadAllLines(log);

        /// <summary>
        /// The string indexer searches only the form's direct children, so a button nested inside a
        /// container would not be found here.
        /// </summary>
        void Click(string button) => ((Button)form.Controls[button]).PerformClick();

        /// <summary>Pumps the form's messages until the condition holds or ten seconds pass.</summary>
        static bool WaitFor(Func<bool> condition)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed < TimeSpan.FromSeconds(10))
                Application.DoEvents();
            // Checks once more after the loop, so a condition that became true on the last pump
            // still counts. Some callers ignore the result and let the following assert report the
            // failure.
            return condition();
        }

        /// <summary>
        /// Answers the message boxes that open from now on with the given buttons, one box each,
        /// and returns the number of log lines there were as each box opened.
        /// </summary>
        List<int> Answer(params string[] buttons)
        {
            var linesAtBox = new List<int>();
            var timer = new Timer { Interval = 50 };
            // A click blocks inside each message box's modal loop, but the timer still ticks on
            // the UI thread. That lets this handler answer the box while Click has not yet
            // returned.
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                // Looks for the next expected answer only. If the open box lacks that button, the
                // tick does nothing and retries 50 ms later.
                var button = box?.Controls.OfType<Button>().FirstOrDefault(b => b.Text == buttons[linesAtBox.Count]);
                if (button == null)
                    return;
                // Records the log length before clicking. For Answer("OK", "OK") in the tray test,
                // this yields 2 and then 2 plus the sweep count.
                linesAtBox.Add(Log().Length);
                // Stops before the last click so that no later tick can index past the end of
                // buttons.
                if (linesAtBox.Count == buttons.Length)
                    timer.Stop();
                button.PerformClick();
            };
            timer.Start();
            return linesAtBox;
        }

        [Theory]
        [InlineData("btn_dark", "dark.theme", "Windows (Dark)")]
        [InlineData("btn_light", "aero.theme", "Windows (Light)")]
        public void ShellOpensThemeFile(string button, string file, string displayName)
        {
            Click(button);

            // The handler writes its line some time after Click returns, so the test polls for it.
            // Equal then also checks that it wrote only one line.
            Assert.True(WaitFor(() => Log().Length > 0), "the .theme handler never ran");
            Assert.Equal(new[] { $"open-theme {ThemePath(file)} {displayName}" }, Log());
        }

        [Theory]
        [InlineData("btn_dark2", "dark.theme")]
        [InlineData("btn_light2", "aero.theme")]
        public void ThemeManagerAppliesThemeFile(string button, string file)
        {
            Click(button);

            // No waiting here: the line must already be there when Click returns.
            Assert.Equal(new[] { "ThemeManager.ApplyTheme " + ThemePath(file) }, Log());
        }

        [Theory]
        [InlineData("btn_dark3", "dark.theme")]
        [InlineData("btn_light3", "aero.theme")]
        public void AccentTaskbarIsResetAfterApplyTheme(string button, string file)
        {
            // Starting from 1 shows that the click wrote the 0, rather than the value already
            // being 0.
            Registry.SetValue(PersonalizeKey, "ColorPrevalence", 1);

            Click(button);

            Assert.Equal(new[] { "ThemeManager.ApplyTheme " + ThemePath(file) }, Log());
            Assert.Equal(0, Registry.GetValue(PersonalizeKey, "ColorPrevalence", null));
        }

        [Theory]
        [InlineData("btn_dark4", "dark.theme")]
        [InlineData("btn_light4", "aero.theme")]
        public void ApplyThemeThenCtrlEscTwice(string button, string file)
        {
            var keys = KeysReachingForm();

            Click(button);

            Assert.Equal(new[] { "ThemeManager.ApplyTheme " + ThemePath(file) }, Log());
            WaitFor(() => keys.Count >= CtrlEscTwice.Length);
            Assert.Equal(CtrlEscTwice, keys.ToArray());
        }

        [Theory]
        [InlineData("btn_dark5", "dark.theme")]
        [InlineData("btn_light5", "aero.theme")]
        public void ApplyThemeThenToggleTaskbarState(string button, string file)
        {
            // The user has set the taskbar to hide itself.
            var setState = typeof(Form1).GetMethod("SetTaskbarState", BindingFlags.NonPublic | BindingFlags.Static);
            // The parameter's enum type is read by reflection and the value is built from it with
            // Enum.ToObject. That setup call logs the first expected line below.
            setState.Invoke(null, new[] { Enum.ToObject(setState.GetParameters()[0].ParameterType, 1) });

            Click(button);

            Assert.Equal(new[]
            {
                $"SHAppBarMessage 10 {Taskbar} 1",
                "ThemeManager.ApplyTheme " + ThemePath(file),
                $"SHAppBarMessage 4 {Taskbar} 0",
                $"SHAppBarMessage 10 {Taskbar} 3",
                $"SHAppBarMessage 10 {Taskbar} 1",
            }, Log());
        }

        [Fact]
        public void RefreshExplorerAnsweredNoLeavesShellAlone()
        {
            // Must be registered before Click, because Click blocks until the box is answered.
            var boxes = Answer("No");

            Click("btn_refresh1");

            Assert.Single(boxes);
            Assert.Empty(Log());
            Assert.True(form.Visible);
        }

        [Fact]
        public void RefreshTaskbarNotifiesThenSweepsTray()
        {
            var boxes = Answer("OK", "OK");
            Form1.RECT rect;
            // GetClientRect is Form1's own import. With a step of 5, x is the outer loop and y the
            // inner, and each y is shifted into the high 16 bits: x=10, y=5 gives 5×65536+10 =
            // 327690.
            Form1.GetClientRect(new IntPtr(Taskbar), out rect);
            var sweep = new List<string>();
            for (int x = 0; x < rect.right; x += 5)
                for (int y = 0; y < rect.bottom; y += 5)
                    sweep.Add($"SendMessage {Taskbar} 512 0 {(y << 16) + x}");

            Click("btn_refresh2");

            var notify = new[] { "SendNotifyMessage 65535 0x1A 0 TraySettings", $"SendNotifyMessage {Taskbar} 0x1A 0 TraySettings" };
            // Guards against an empty client rect, which would make the sweep comparison pass
            // without testing anything.
            Assert.NotEmpty(sweep);
            Assert.Equal(notify.Concat(sweep), Log());
            Assert.Equal(new[] { notify.Length, notify.Length + sweep.Count }, boxes);
        }

        [Fact]
        public void SendWinKeyPressesCtrlEscTwice()
        {
            var keys = KeysReachingForm();

            Click("btn_refresh3");

            WaitFor(() => keys.Count >= CtrlEscTwice.Length);
            Assert.Equal(CtrlEscTwice, keys.ToArray());
        }

        [Fact]
        public void ThemeButtonsDoNothingWithoutThemeFile()
        {
            // A fresh, empty directory, so no theme file exists under it.
            var emptyWindir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            Environment.SetEnvironmentVariable("windir", emptyWindir);
            try
            {
                // The suffixes "" and "2" through "5" cover all ten dark and light buttons.
                foreach (var row in new[] { "", "2", "3", "4", "5" })
                {
                    Click("btn_dark" + row);
                    Click("btn_light" + row);
                }
                // Lets anything the clicks queued run before the log is checked.
                Application.DoEvents();

                Assert.Empty(Log());
            }
            finally
            {
                // Non-recursive Delete throws if anything was created in the directory. Dispose
                // restores windir afterwards.
                Directory.Delete(emptyWindir);
            }
        }
    }
}
