using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Input;
using System.Windows.Interop;

namespace MELVOLIN.Common.Input
{
    public delegate void HotKeyHandler(object sender, HotKeyEventArgs e);

    public class HotKeyEventArgs : EventArgs
    {
        public HotKeyEventArgs(ModifierKeys modifier, GlobalHotKey.Keys key)
        {
            Modifier = modifier;
            Key = key;
        }

        public ModifierKeys Modifier { get; private set; }

        public GlobalHotKey.Keys Key { get; private set; }

        public bool Handled { get; set; }
    }

    /// <summary>
    /// A system-wide hotkey registered for a window; Pressed is raised from the window's
    /// WM_HOTKEY messages.
    /// </summary>
    public class GlobalHotKey
    {
        /// <summary>
        /// Virtual-key codes.
        /// </summary>
        public enum Keys
        {
            D1 = 0x31,
            D2 = 0x32,
            D3 = 0x33,
            D4 = 0x34,
            E = 0x45,
            Q = 0x51,
            W = 0x57,
        }

        private const int WM_HOTKEY = 0x0312;
        private static int _lastId;
        private readonly int _id;
        private readonly ModifierKeys _modifier;
        private readonly Keys _key;

        private GlobalHotKey(ModifierKeys modifier, Keys key)
        {
            _id = Interlocked.Increment(ref _lastId);
            _modifier = modifier;
            _key = key;
        }

        public event HotKeyHandler Pressed;

        /// <summary>
        /// ModifierKeys' values are the MOD_ flags RegisterHotKey takes. A combination another
        /// program holds is not registered, and its Pressed never fires.
        /// </summary>
        public static GlobalHotKey Register(IntPtr hwnd, ModifierKeys modifier, Keys key)
        {
            var hotKey = new GlobalHotKey(modifier, key);
            RegisterHotKey(hwnd, hotKey._id, (uint)modifier, (uint)key);
            HwndSource.FromHwnd(hwnd).AddHook(hotKey.WndProc);
            return hotKey;
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == _id && Pressed != null)
            {
                var args = new HotKeyEventArgs(_modifier, _key);
                Pressed(this, args);
                handled = args.Handled;
            }
            return IntPtr.Zero;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);
    }
}
