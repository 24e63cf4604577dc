/*
 * Gives a readable monitor name for a screen. EnumDisplayDevices with the adapter's device name
 * and index 0 returns the first monitor on that adapter, and its DeviceString is the monitor's
 * description. If the call fails, the screen's own device name is returned instead.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Tools
{
    public static class ScreenInterrogatory
    {
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DISPLAY_DEVICE
        {
            public int cb;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
            public int StateFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
        }

        [DllImport("User32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumDisplayDevicesW")]
        static extern bool EnumDisplayDevices(string device, uint devNum, ref DISPLAY_DEVICE displayDevice, uint flags);

        /// <summary>
        /// Имя монитора экрана
        /// </summary>
        public static string DeviceFriendlyName(Screen screen)
        {
            // cb must hold the struct size before the call; the ByValTStr sizes match the fixed
            // WCHAR arrays of the native DISPLAY_DEVICEW.
            DISPLAY_DEVICE device = new DISPLAY_DEVICE { cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE)) };
            return EnumDisplayDevices(screen.DeviceName, 0, ref device, 0) ? device.DeviceString : screen.DeviceName;
        }
    }
}
