/*
 * Reads the current display mode and the system DPI through User32. GetCurrentSettings fills a
 * DEVMODE with EnumDisplaySettings and copies width, height, bits per pixel and refresh rate into
 * a MyResolution, leaving dpi at 0. It works synchronously and only wraps the result in a
 * completed Task.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace SolveNex
{
    /// <summary>
    /// Масштаб и текущий режим экрана
    /// </summary>
    public static class DPI
    {
        /// <summary>
        /// -1 asks EnumDisplaySettings for the mode in use now, not for an entry of the driver's
        /// mode list.
        /// </summary>
        const int ENUM_CURRENT_SETTINGS = -1;

        /// <summary>
        /// Field order and sizes must match the native DEVMODEW, since the struct is passed by
        /// reference; the position and orientation fields are the display variant of the native
        /// union.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct DEVMODE
        {
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmDeviceName;
            public short dmSpecVersion;
            public short dmDriverVersion;
            public short dmSize;
            public short dmDriverExtra;
            public int dmFields;
            public int dmPositionX;
            public int dmPositionY;
            public int dmDisplayOrientation;
            public int dmDisplayFixedOutput;
            public short dmColor;
            public short dmDuplex;
            public short dmYResolution;
            public short dmTTOption;
            public short dmCollate;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string dmFormName;
            public short dmLogPixels;
            public int dmBitsPerPel;
            public int dmPelsWidth;
            public int dmPelsHeight;
            public int dmDisplayFlags;
            public int dmDisplayFrequency;
            public int dmICMMethod;
            public int dmICMIntent;
            public int dmMediaType;
            public int dmDitherType;
            public int dmReserved1;
            public int dmReserved2;
            public int dmPanningWidth;
            public int dmPanningHeight;
        }

        [DllImport("User32.dll", CharSet = CharSet.Unicode, EntryPoint = "EnumDisplaySettingsW")]
        static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);

        [DllImport("User32.dll")]
        static extern uint GetDpiForSystem();

        /// <summary>
        /// The system DPI is 96 at 100% scale, so 120 means 125% and 144 means 150%.
        /// </summary>
        public static uint GetDpi()
        {
            return GetDpiForSystem();
        }

        /// <summary>
        /// Текущие ширина, высота, глубина цвета и частота
        /// </summary>
        public static Task<MyResolution> GetCurrentSettings()
        {
            // dmSize must be set before the call so the API knows how large the structure it fills
            // is; a null device name means the current display device.
            DEVMODE mode = new DEVMODE { dmSize = (short)Marshal.SizeOf(typeof(DEVMODE)) };
            EnumDisplaySettings(null, ENUM_CURRENT_SETTINGS, ref mode);
            return Task.FromResult(new MyResolution { x = mode.dmPelsWidth, y = mode.dmPelsHeight, color = mode.dmBitsPerPel, refrech = mode.dmDisplayFrequency });
        }
    }
}
