/*
 * Runs as a tray-resident, borderless form that polls every three seconds for the signed-in user.
 * When that user changes, it restores their saved screen mode, display scaling, mouse speed and
 * driver profiles from profiles\<user>, falling back to a folder named after the machine's IP, and
 * then starts any batch files beside the program. When the control panel window was open and then
 * closes, it exports the current profile and saves the resolution and mouse speed back to the
 * user's folder. A slider window opened from the tray menu changes the mouse speed live and saves
 * it when hidden or closed. The poll started in the constructor repeats until ExitProgramm sets
 * exit_programm.
 */
using Newtonsoft.Json;
using BraviBex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Drawing;
using System.Timers;

namespace SolveNex
{
    public partial class FormForTray : Form
    {
        /// <summary>
        /// SystemParametersInfo action codes: the get call writes the speed into the buffer pointed
        /// to by pvParam, while the set call passes the speed itself in the pvParam slot.
        /// </summary>
        public const uint SPI_SETMOUSESPEED = 0x0071;
        public const uint SPI_GETMOUSESPEED = 0x0070;
        /// <summary>
        /// Last user reported by GetCurrentUser; it starts empty, so the first detection counts as
        /// a change and triggers a full load.
        /// </summary>
        public static string currentUser = "";
        /// <summary>
        /// Evaluated once at type initialization; it names the fallback profile folder and becomes
        /// the user name when no user is found.
        /// </summary>
        public static string ip = GetIP();
        /// <summary>
        /// Shared driver-settings services from the service locator: _import reads and writes
        /// profile files, and _drs supplies the base profile name in the constructor.
        /// </summary>
        readonly nspector.Common.DrsImportService _import = nspector.Common.DrsServiceLocator.ImportService;
        readonly nspector.Common.DrsSettingsService _drs = nspector.Common.DrsServiceLocator.SettingService;
        /// <summary>
        /// Handle cached at the end of the constructor; GetResolution, which can run on the polling
        /// task, passes this value rather than reading the form's Handle property.
        /// </summary>
        nint handle;
        string _baseProfileName = "";
        /// <summary>
        /// Set to profiles\&lt;currentUser&gt; by GetCurrentUser whenever the user changes, and
        /// empty before the first detection.
        /// </summary>
        string path_curent_user = "";
        /// <summary>
        /// Set by the -no_mouse switch; LoadMySpeed then skips restoring the mouse speed.
        /// </summary>
        bool no_mouse = false;
        /// <summary>
        /// True while the control panel window was found on the previous poll; only its change from
        /// true to false triggers SaveConfigUser.
        /// </summary>
        bool panel = false;
        /// <summary>
        /// True when the user came from ClientClub or the environment variable, false when the IP
        /// stands in. When true, loads fall back to the IP folder for missing files; when false,
        /// saves leave existing files in place.
        /// </summary>
        bool userMod = true;
        public string _CurrentProfile = "";
        public string profiles_path = Path.Combine(Application.StartupPath, "profiles");
        /// <summary>
        /// Lets FormForTray_FormClosing tell a real exit from the user closing the window, and ends
        /// the polling loop.
        /// </summary>
        bool exit_programm = false;
        /// <summary>
        /// Two bindings of the same export: this one passes a buffer pointer for reads, the next
        /// passes a plain number in the pointer slot.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SystemParametersInfo")]
        static extern bool SystemParametersInfo(uint uiAction, uint uiParam, IntPtr pvParam, uint fWinIni);
        [DllImport("User32.dll", EntryPoint = "SystemParametersInfo")]
        static extern bool SystemParametersInfo(uint uiAction, uint uiParam, uint pvParam, uint fWinIni);
        [DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
        static extern int GetDeviceCaps(nint hdc, int nIndex);

        [DllImport("User32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        public static extern uint GetDpiForWindow(nint hwnd);

        /// <summary>
        /// GetDeviceCaps indices read by getScalingFactor: the logical and the physical vertical
        /// desktop resolution.
        /// </summary>
        public enum DeviceCap
        {
            VERTRES = 10,
            DESKTOPVERTRES = 117
        }

        /// <summary>
        /// Window state stored by FormHide and put back by FormShow.
        /// </summary>
        FormWindowState _OldFormState;
        /// <summary>
        /// Set once a poll finds the form focused; only after that does losing focus hide it, so a
        /// shown form that never gained focus is not hidden by the poll.
        /// </summary>
        bool form_focus = false;
        /// <summary>
        /// InitializeComponent must run first because GetCommandLine removes a menu item and
        /// disables the slider. The poll's first pass waits three seconds before detecting the
        /// user.
        /// </summary>
        public FormForTray()
        {
            InitializeComponent();
            _notifyIcon.Text = "Настройки NVIDIA";
            this.trackBar1.GotFocus += new EventHandler(OnGotFocusClear);
            AddLog.DeleteLogs();
            FormPosition();
            GetCommandLine();
            _drs.GetProfileNames(ref _baseProfileName);
            _CurrentProfile = _baseProfileName;

            // The task is discarded; errors inside the loop are caught and logged on each pass, so
            // the loop keeps running.
            _ = Task.Run(Check_Nvidia);
            DPI.GetDpi();
            handle = this.Handle;
        }
        /// <summary>
        /// Puts the form's bottom-right corner on the primary screen's working-area corner. For
        /// example, a 1920x1040 working area at (0,0) and a 401x44 form give location (1519,996).
        /// The window is then clipped to a rectangle with corners rounded by 5.
        /// </summary>
        void FormPosition()
        {
            StartPosition = FormStartPosition.Manual;
            Point desktopLocation = Screen.PrimaryScreen.WorkingArea.Location;
            desktopLocation.Offset(Screen.PrimaryScreen.WorkingArea.Width, Screen.PrimaryScreen.WorkingArea.Height);
            desktopLocation.Offset(-Width, -Height);
            this.Location = desktopLocation;
            Region = new Region(Grafic_my.RoundedRect(new Rectangle(0, 0, this.Width, this.Height), 5));
        }
        /// <summary>
        /// Hooked to the slider's GotFocus in the constructor; the message goes to the form's
        /// handle, with parameters packed by NoFocusTrackBar.MakeParam.
        /// </summary>
        public void OnGotFocusClear(object sender, EventArgs e)
        {
            NoFocusTrackBar.SendMessage(this.Handle, 0x0128, NoFocusTrackBar.MakeParam(1, 1), 0);
        }
        /// <summary>
        /// Reads the speed into a 4-byte unmanaged buffer and returns it; 10 is returned only when
        /// an exception is thrown. The work is synchronous, and the Task wrapper only lets callers
        /// await it.
        /// </summary>
        public async Task<int> GetSpeedMous()
        {
            int intSpeed = 10;
            try
            {
                IntPtr ptrSpeed = Marshal.AllocCoTaskMem(4);
                SystemParametersInfo(SPI_GETMOUSESPEED, 0, ptrSpeed, 0);
                intSpeed = Marshal.ReadInt32(ptrSpeed);
                Marshal.FreeCoTaskMem(ptrSpeed);
            }
            catch (Exception ex)
            {
                await AddLog.Add(ex.Message);
            }
            return await Task.FromResult(intSpeed);
        }
        async Task<bool> SetSpeedMous(int speed)
        {
            // The speed travels as the pointer value itself; fWinIni 0 applies the change for the
            // session without writing it to the user profile.
            return await Task.FromResult(SystemParametersInfo(SPI_SETMOUSESPEED, 0, (IntPtr)speed, 0));
        }
        /// <summary>
        /// The file name is the primary monitor's friendly name plus ".json", so each monitor keeps
        /// its own settings. The user folder is tried first and the IP folder only in user mode.
        /// The mode and the DPI are compared separately, so a DPI-only difference does not rerun
        /// the resolution tool.
        /// </summary>
        async Task LoadMyResolution()
        {
            string file_res = Tools.ScreenInterrogatory.DeviceFriendlyName(Screen.PrimaryScreen) + ".json";
            string file_resolution = Path.Combine(path_curent_user, file_res);
            if (!File.Exists(file_resolution) && userMod)
            {
                file_resolution = Path.Combine(profiles_path, ip, file_res);
            }
            if (File.Exists(file_resolution))
            {
                MyResolution resolution = JsonConvert.DeserializeObject<MyResolution>(File.ReadAllText(file_resolution));
                MyResolution current = await GetResolution();
                if (current.y != resolution.y || current.x != resolution.x || current.refrech != resolution.refrech || current.color != resolution.color)
                {
                    await SetMyResolution(resolution);
                }
                if (current.dpi != resolution.dpi)
                {
                    await SetDPI(resolution.dpi);
                }
            }
        }
        /// <summary>
        /// Reads speed.json from the user folder, or from the IP folder in user mode, and calls
        /// SetSpeedMous only when the saved value differs from the current system speed.
        /// </summary>
        async Task LoadMySpeed()
        {
            if (!no_mouse)
            {
                string file_speed = Path.Combine(path_curent_user, "speed.json");
                if (!File.Exists(file_speed) && userMod)
                {
                    file_speed = Path.Combine(profiles_path, ip, "speed.json");
                }
                if (File.Exists(file_speed))
                {
                    MyMous mouse = JsonConvert.DeserializeObject<MyMous>(File.ReadAllText(file_speed));
                    int speed = await GetSpeedMous();
                    if (speed != mouse.speed)
                    {
                        await SetSpeedMous(mouse.speed);
                    }
                }

            }
        }
        /// <summary>
        /// Starts each .bat in the startup folder without waiting for it; an exception stops the
        /// remaining files from starting and is logged.
        /// </summary>
        async Task StartScript()
        {
            try
            {
                string[] bats = Directory.GetFiles(Application.StartupPath, "*.bat");
                foreach (string file in bats)
                {
                    Process.Start(file);
                    await AddLog.Add("ProcessStart:" + file);
                }
            }
            catch (Exception ex)
            {
                await AddLog.Add(ex.Message);
            }
        }

        /// <summary>
        /// Called without await from every poll, so the poll continues while it runs. The loads run
        /// only when GetCurrentUser reports a new user, in this order: resolution, mouse speed,
        /// driver profiles, then batch files.
        /// </summary>
        async void LoadParam()
        {
            try
            {
                if (await GetCurrentUser())
                {
                    if (!Directory.Exists(path_curent_user))
                    {
                        // Created before any load so that later saves for this user have a folder
                        // to write into.
                        Directory.CreateDirectory(path_curent_user);
                    }
                    await LoadMyResolution();
                    await LoadMySpeed();
                    await LoadImportProfiles();
                    await StartScript();
                }
            }
            catch (Exception ex)
            {
                await AddLog.Add("LoadParam error: " + ex.Message);
            }
        }
        /// <summary>
        /// Builds the resolution tool's arguments; x=1920, y=1080, color=32 and refrech=60 give
        /// "/X:1920 /Y:1080 /C:32 /R:60 /D". The tool's output is logged.
        /// </summary>
        async Task SetMyResolution(MyResolution resolution)
        {
            string arg = string.Format("/X:{0} /Y:{1} /C:{2} /R:{3} /D", resolution.x, resolution.y, resolution.color, resolution.refrech);
            string res = await StartProcess("QRes.exe", arg);
            await AddLog.Add(res);
        }
        /// <summary>
        /// Passes the scaling percentage (for example "125") as the only argument and logs the
        /// output.
        /// </summary>
        async Task SetDPI(int dpi)
        {
            string res = await StartProcess("SetDpi.exe", dpi.ToString());
            await AddLog.Add(res);
        }
        /// <summary>
        /// Runs a console program with no window and blocks until it exits. Standard output is read
        /// to the end before WaitForExit, so a full output pipe cannot stall the child. If the file
        /// cannot be started, Start throws to the caller.
        /// </summary>
        async Task<string> StartProcess(string fileName, string arguments)
        {
            using (Process _p = new Process
            {
                StartInfo =
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = fileName,
                    Arguments = arguments
                }
            })
            {
                _p.Start();
                string result = _p.StandardOutput.ReadToEnd();
                _p.WaitForExit();
                return await Task.FromResult(result);
            }
        }
        /// <summary>
        /// Only -no_mouse is handled here: it drops the mouse menu item, disables the slider and
        /// hides the form. Other arguments are ignored.
        /// </summary>
        void GetCommandLine()
        {
            string[] arguments = Environment.GetCommandLineArgs();
            if (arguments.Length > 1)
            {
                for (int i = 1; i < arguments.Length; i++)
                {
                    if (arguments[i] == "-no_mouse")
                    {
                        no_mouse = true;
                        contextMenuStrip1.Items.Remove(настройкиМышкиToolStripMenuItem);
                        trackBar1.Enabled = false;
                        this.Hide();
                    }
                }
            }
        }
        public static string GetIP()
        {
            IPAddress ip;
            try
            {
                ip = Dns.GetHostByName(Dns.GetHostName()).AddressList[0];
            }
            catch
            {
                return "0.0.0.0";
            }
            return ip.ToString();
        }
        /// <summary>
        /// The flag is set before Application.Exit so that FormClosing does not cancel the close
        /// and the poll stops after its current pass.
        /// </summary>
        void ExitProgramm()
        {
            exit_programm = true;
            Application.Exit();
        }
        /// <summary>
        /// Returns the argument after the last "-user"; if "-user" is the final argument, the index
        /// error is swallowed and the earlier result stays. Any other failure is logged and null is
        /// returned.
        /// </summary>
        async Task<string> GetCurrentUserCommandLine()
        {
            string result = null;
            try
            {
                if (string.IsNullOrEmpty(result))
                {
                    string[] arguments = Environment.GetCommandLineArgs();
                    if (arguments.Length > 1)
                    {
                        for (int i = 1; i < arguments.Length; i++)
                        {
                            if (arguments[i] == "-user")
                            {
                                try
                                {
                                    result = arguments[i + 1];
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await AddLog.Add("GetCurrentUserCommandLine:" + ex.Message);
            }
            return result;
        }

        /// <summary>
        /// global_variable.txt holds the name of an environment variable; its value is looked up at
        /// user scope, then machine scope. The result is null when the file is missing or blank, or
        /// the variable is unset or empty.
        /// </summary>
        async Task<string> GetCurrentUserFile()
        {
            string global_variable = Path.Combine(Application.StartupPath, "global_variable.txt");
            string result = null;
            try
            {
                if (File.Exists(global_variable))
                {
                    string name_variable = File.ReadAllText(global_variable).Trim();
                    if (!string.IsNullOrEmpty(name_variable))
                    {
                        string name = Environment.GetEnvironmentVariable(name_variable, EnvironmentVariableTarget.User);
                        if (string.IsNullOrEmpty(name))
                        {
                            name = Environment.GetEnvironmentVariable(name_variable, EnvironmentVariableTarget.Machine);
                        }
                        if (!string.IsNullOrEmpty(name))
                        {
                            result = name;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                await AddLog.Add("GetCurrentUserFile:" + ex.Message);
            }
            return result;
        }
        /// <summary>
        /// Sources are tried in order: ClientClub, then the environment variable, then the IP,
        /// which also clears userMod. The method returns true and resets path_curent_user only when
        /// the resolved name differs from currentUser, so repeated polls for the same user do
        /// nothing.
        /// </summary>
        async Task<bool> GetCurrentUser()
        {
            ClientClub cl = new ClientClub();
            string cUser = await cl.GetCurrentUser(false);
            bool result = false;
            if (string.IsNullOrEmpty(cUser))
            {
                cUser = await GetCurrentUserFile();
            }
            if (string.IsNullOrEmpty(cUser))
            {
                cUser = ip;
                userMod = false;
            }
            else
            {
                userMod = true;
            }
            if (!currentUser.Equals(cUser))
            {
                currentUser = cUser;
                path_curent_user = Path.Combine(profiles_path, currentUser);
                result = true;
                await AddLog.Add("currentUser=" + currentUser);
            }
            return result;
        }
        /// <summary>
        /// Each pass waits 3 s, fires LoadParam, looks for the control panel window by its title
        /// and checks focus. exit_programm is tested only after a full pass.
        /// </summary>
        async Task Check_Nvidia()
        {

            do
            {
                try
                {
                    await Task.Delay(3000);
                    LoadParam();
                    if (await WndSearcher.serch_window(null, "Панель управления NVIDIA", false) != IntPtr.Zero)
                    {
                        panel = true;
                    }
                    else if (panel)
                    {
                        panel = false;
                        // Saves only on the visible-to-gone transition, so settings changed in the
                        // panel are captured once it closes.
                        await SaveConfigUser();
                    }
                    if (this.InvokeRequired)
                    {
                        // CheckFocuse reads focus and may hide the form, so it is marshalled to
                        // the UI thread.
                        this.Invoke(new Action(() =>
                        {
                            CheckFocuse();
                        }));
                    }
                    else
                    {
                        CheckFocuse();
                    }
                }
                catch (Exception ex)
                {
                    await AddLog.Add("ERROR Check_Nvidia:" + ex.Message);
                }
            }
            while (!exit_programm);

        }

        /// <summary>
        /// Trace: the form is shown and focused, so form_focus becomes true; on a later pass the
        /// focus has moved elsewhere, so FormHide runs and clears form_focus again.
        /// </summary>
        void CheckFocuse()
        {
            if (this.ContainsFocus)
            {
                form_focus = true;
            }
            else if (!this.ContainsFocus && form_focus)
            {
                FormHide();
            }
        }
        /// <summary>
        /// Exports the driver profile, then the resolution, then the mouse speed read from the
        /// system. Any exception is logged and skips the remaining steps.
        /// </summary>
        async Task SaveConfigUser()
        {
            try
            {
                await ExportCurrentProfileOnly(true);
                await SaveResolution();
                int speed = await GetSpeedMous();
                await SaveSpeedMous(speed);
            }
            catch (Exception ex)
            {
                await AddLog.Add("SaveConfigUser error:" + ex.Message);
            }
        }
        /// <summary>
        /// Writes the current mode and DPI to &lt;monitor name&gt;.json in the user folder on a
        /// pool thread. In IP mode an existing file is left unchanged.
        /// </summary>
        public async Task SaveResolution()
        {
            string file_res;
            MyResolution resolution;
            try
            {
                resolution = await GetResolution();
                file_res = Tools.ScreenInterrogatory.DeviceFriendlyName(Screen.PrimaryScreen) + ".json";
                string fileResolution = Path.Combine(path_curent_user, file_res);
                if (!userMod)
                {
                    if (File.Exists(fileResolution))
                    {
                        return;
                    }
                }
                if (!Directory.Exists(path_curent_user))
                {
                    Directory.CreateDirectory(path_curent_user);
                }
                await Task.Run(() =>
                {
                    File.WriteAllText(fileResolution, JsonConvert.SerializeObject(resolution));
                });
            }
            catch (Exception ex)
            {
                await AddLog.Add("SaveResolution error:" + ex.Message);
            }

        }

        /// <summary>
        /// Ratio of physical to logical desktop height; for example, 1350 / 1080 = 1.25.
        /// </summary>
        float getScalingFactor()
        {
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            IntPtr desktop = g.GetHdc();
            int LogicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.VERTRES);
            int PhysicalScreenHeight = GetDeviceCaps(desktop, (int)DeviceCap.DESKTOPVERTRES);

            g.ReleaseHdc(desktop);
            g.Dispose();

            return (float)PhysicalScreenHeight / LogicalScreenHeight; // 1.25 = 125%
        }

        /// <summary>
        /// Mode values come from DPI.GetCurrentSettings; the window DPI is mapped to a percentage.
        /// Unlisted values use integer division on the uint, so 192 gives 200 and 108 gives 112
        /// (10800 / 96 truncated).
        /// </summary>
        async Task<MyResolution> GetResolution()
        {
            MyResolution result = await DPI.GetCurrentSettings();
            uint dpi = GetDpiForWindow(handle);
            switch (dpi)
            {
                case 96:
                    result.dpi = 100;
                    break;
                case 120:
                    result.dpi = 125;
                    break;
                case 144:
                    result.dpi = 150;
                    break;
                case 168:
                    result.dpi = 175;
                    break;
                default:
                    result.dpi = (int)(dpi * 100 / 96);
                    break;
            }
            return await Task.FromResult(result);
        }
        /// <summary>
        /// Takes the first output line containing '@' and splits it on the listed tokens; a line
        /// such as "1920x1080, 32 bits @ 60 Hz." yields 1920, 1080, 32 and 60. Fields that fail to
        /// parse stay 0, and with no such line every field stays 0.
        /// </summary>
        async Task<MyResolution> GetResolutionQRes()
        {
            MyResolution resolution = new MyResolution();
            string mods = await StartProcess("QRes.exe", "/S");
            string[] list = mods.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < list.Length; i++)
            {
                string mod = list[i];
                if (mod.IndexOf('@') != -1)
                {
                    string[] line = mod.Split(new string[] { "x", ",", " ", "bits", "@", "Hz." }, StringSplitOptions.RemoveEmptyEntries);
                    int.TryParse(line[0], out int x);
                    int.TryParse(line[1], out int y);
                    int.TryParse(line[2], out int color);
                    int.TryParse(line[3], out int refrech);
                    resolution.x = x;
                    resolution.y = y;
                    resolution.color = color;
                    resolution.refrech = refrech;
                    break;
                }
            }
            return resolution;
        }

        string GetBaseProfileName()
        {
            return string.Format("_GLOBAL_DRIVER_PROFILE ({0})", _baseProfileName);
        }
        /// <summary>
        /// Hides the form on a left click only while it is shown normally or maximized.
        /// </summary>
        private void _notifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this.WindowState == FormWindowState.Normal || this.WindowState == FormWindowState.Maximized)
                {
                    FormHide();
                }
            }
        }
        /// <summary>
        /// Loads the current system speed into the slider before showing, then restores the saved
        /// state and recomputes the corner position.
        /// </summary>
        async Task FormShow()
        {
            trackBar1.Value = await GetSpeedMous();
            this.Show();
            this.WindowState = _OldFormState;
            FormPosition();
        }
        /// <summary>
        /// Clearing form_focus makes the poll wait for fresh focus before hiding again. The slider
        /// value is saved after the form is hidden.
        /// </summary>
        async void FormHide()
        {
            this.form_focus = false;
            _OldFormState = this.WindowState;
            this.WindowState = FormWindowState.Minimized;
            Hide();
            await SaveSpeedMous(trackBar1.Value);
        }
        private void FormForTray_Resize(object sender, EventArgs e)
        {
        }
        private void FormForTray_LostFocus(object sender, EventArgs e)
        {
            CheckFocuse();
        }
        void _notifyIcon_DoubleClick(object sender, EventArgs e)
        {

        }

        private void _notifyIcon_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Wraps ExportCurrentProfile: success is logged with the user name, while an exception is
        /// shown to the user in a message box.
        /// </summary>
        async Task ExportCurrentProfileOnly(bool includePredefined)
        {
            ResultWorck resultWorck = new ResultWorck();
            try
            {
                resultWorck.result = await ExportCurrentProfile(includePredefined);
            }
            catch (Exception ex)
            {
                resultWorck.result = false;
                resultWorck.error = ex.Message;
            }
            if (resultWorck.result)
            {
                await AddLog.Add(currentUser + " Profil save-ok");
            }
            else
            {
                MessageBox.Show(resultWorck.error);
            }
        }


        /// <summary>
        /// Writes profile.nip with only _CurrentProfile and allprofile.txt with every profile in
        /// text form. In IP mode nothing is written once both files exist; if only one exists, both
        /// are rewritten.
        /// </summary>
        async Task<bool> ExportCurrentProfile(bool includePredefined)
        {
            string fileName = Path.Combine(path_curent_user, "profile.nip");
            string fileNameAll = Path.Combine(path_curent_user, "allprofile.txt");
            if (!userMod)
            {
                if (File.Exists(fileName) && File.Exists(fileNameAll))
                {
                    return await Task.FromResult(true);
                }
            }
            List<string> list = new[] { _CurrentProfile }.ToList();
            if (!Directory.Exists(path_curent_user))
            {
                Directory.CreateDirectory(path_curent_user);
            }
            _import.ExportProfiles(list, fileName, includePredefined);
            _import.ExportAllProfilesToNvidiaTextFile(fileNameAll);
            return await Task.FromResult(true);
        }
        private void button2_Click(object sender, EventArgs e)
        {
            ExportCurrentProfileToChosenFile(false);
        }
        /// <summary>
        /// Lets the user pick a .nip file, defaulting to the profile name, and exports only
        /// _CurrentProfile to it; cancelling does nothing.
        /// </summary>
        void ExportCurrentProfileToChosenFile(bool includePredefined)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = @"*.nip";
            dlg.Filter = Application.ProductName + " Profiles|*.nip";
            dlg.FileName = _CurrentProfile + ".nip";
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                List<string> profileList = new[] { _CurrentProfile }.ToList();
                _import.ExportProfiles(profileList, dlg.FileName, includePredefined);
            }
        }
        async Task ExportAllProfiles(string fileName)
        {
            _import.ExportAllProfilesToNvidiaTextFile(fileName);
            await Task.CompletedTask;
        }
        /// <summary>
        /// A missing file counts as success; only an exception from the import sets result false.
        /// </summary>
        async Task<ResultWorck> ImportAllProfiles(string fileName)
        {
            ResultWorck resultWorck = new ResultWorck();
            try
            {
                if (File.Exists(fileName))
                {
                    _import.ImportAllProfilesFromNvidiaTextFile(fileName);
                }
                resultWorck.result = true;
            }
            catch (Exception ex)
            {
                resultWorck.error = ex.Message;
                resultWorck.result = false;
            }
            return await Task.FromResult(resultWorck);
        }
        /// <summary>
        /// Resolves both files with the IP-folder fallback in user mode, imports the text file
        /// first and the .nip only if that succeeded. Success shows a 3 s balloon; failure is
        /// logged and shown in a message box.
        /// </summary>
        async Task LoadImportProfiles()
        {
            string fileName = Path.Combine(path_curent_user, "allprofile.txt");
            string fileNameProf = Path.Combine(path_curent_user, "profile.nip");
            if (!File.Exists(fileName) && userMod)
            {
                fileName = Path.Combine(profiles_path, ip, "allprofile.txt");
            }
            if (!File.Exists(fileNameProf) && userMod)
            {
                fileNameProf = Path.Combine(profiles_path, ip, "profile.nip");
            }


            ResultWorck resultWorck = new ResultWorck();
            try
            {
                resultWorck = await ImportAllProfiles(fileName);
                if (resultWorck.result)
                {
                    resultWorck = await ImportProfiles(fileNameProf);
                }
                else
                {
                    throw new Exception(resultWorck.error);
                }
            }
            catch (Exception ex)
            {
                resultWorck.result = false;
                resultWorck.error = ex.Message;
            }
            if (resultWorck.result)
            {
                await AddLog.Add("LoadImportProfiles-ok " + currentUser);
                _notifyIcon.ShowBalloonTip(3000, "Добро пожаловать " + currentUser, "Ваш профиль настроек успешно загружен", ToolTipIcon.Info);
            }
            else
            {
                await AddLog.Add("Error LoadImportProfiles: " + resultWorck.error);
                MessageBox.Show("Добро пожаловать " + currentUser + "\r\nНе удалось загрузить профиль настроек:" + resultWorck.error);
            }
        }
        /// <summary>
        /// The service's return string is treated as the error; a missing file leaves it null,
        /// which counts as success.
        /// </summary>
        async Task<ResultWorck> ImportProfiles(string nipFileName)
        {
            ResultWorck resultWorck = new ResultWorck();
            if (File.Exists(nipFileName))
            {
                resultWorck.error = _import.ImportProfiles(nipFileName);
            }
            resultWorck.result = string.IsNullOrEmpty(resultWorck.error);
            return await Task.FromResult(resultWorck);
        }
        /// <summary>
        /// On success, shows a confirmation and ends the global settings session; an NvapiException
        /// shows an error box, and other exceptions reach the caller.
        /// </summary>
        async Task importAllProfilesNVIDIATextFormat()
        {
            string fileName = Path.Combine(path_curent_user, "profile.nip");
            try
            {
                if (File.Exists(fileName))
                {
                    _import.ImportAllProfilesFromNvidiaTextFile(fileName);
                    MessageBox.Show("Profile(s) successfully imported!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                    nspector.Common.DrsSessionScope.DestroyGlobalSession();
                }
            }
            catch (nspector.Common.NvapiException)
            {
                MessageBox.Show("Profile(s) could not imported!", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            await Task.CompletedTask;
        }
        async Task Screan()
        {
            new CResolution(1600, 1024);
            await Task.CompletedTask;
        }
        private async void button7_Click(object sender, EventArgs e)
        {
            await Screan();
        }

        /// <summary>
        /// e.Cancel is set before the first await because the closing code reads it as soon as the
        /// handler yields. A user close is turned into a hide, and the slider speed is saved in
        /// both cases.
        /// </summary>
        private async void FormForTray_FormClosing(object sender, FormClosingEventArgs e)
        {
            e.Cancel = !exit_programm && e.CloseReason == CloseReason.UserClosing;
            await SaveSpeedMous(trackBar1.Value);
            if (e.Cancel)
            {
                FormHide();
            }
        }

        /// <summary>
        /// Applies the slider value to the system at once; it is written to disk only on hide or
        /// close.
        /// </summary>
        private async void trackBar1_Scroll(object sender, EventArgs e)
        {
            try
            {
                await SetSpeedMous(trackBar1.Value);
            }
            catch (Exception ex)
            {
                await AddLog.Add(ex.Message);
            }

        }
        /// <summary>
        /// Stores {"speed":N} in the user folder, and in IP mode keeps an existing file. Before the
        /// first user detection the folder path is empty, so CreateDirectory throws and the error
        /// is only logged.
        /// </summary>
        async Task SaveSpeedMous(int speed)
        {
            try
            {
                MyMous mouse = new MyMous
                {
                    speed = speed
                };
                string file_speed = Path.Combine(path_curent_user, "speed.json");
                if (!userMod)
                {
                    if (File.Exists(file_speed))
                    {
                        return;
                    }
                }
                Directory.CreateDirectory(path_curent_user);
                File.WriteAllText(file_speed, JsonConvert.SerializeObject(mouse));
            }
            catch (Exception ex)
            {
                await AddLog.Add(ex.Message);
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// The package query's output is ignored; the app is then activated through
        /// ApplicationActivationManager using the hard-coded application ID.
        /// </summary>
        private async void button1_Click(object sender, EventArgs e)
        {
            await StartProcess("powershell.exe", "get-appxpackage NVIDIACorp.NVIDIAControlPanel");
            ApplicationActivationManager activateMgr = new ApplicationActivationManager();
            uint pid;
            activateMgr.ActivateApplication("NVIDIACorp.NVIDIAControlPanel_56jybvy8sckqj!NVIDIACorp.NVIDIAControlPanel", null, ActivateOptions.None, out pid);
        }

        private void pictureBox1_Click(object sender, EventArgs e)
        {
            StartDonate();
        }
        /// <summary>
        /// Opens the donation page through the shell, which uses the default browser.
        /// </summary>
        void StartDonate()
        {
            Process.Start("https://donate.example/fundraise/example-fundraise");

        }

        /// <summary>
        /// Reads the package listing, takes the application Id from the package manifest and starts
        /// it through the launcher. Empty launcher output ends the handler; otherwise the output is
        /// logged and the fixed executable path is tried next, with manual-copy instructions shown
        /// if it is absent.
        /// </summary>
        private async void настройкиNVIDIAToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string file_nvidia = @"C:\Program Files\NVIDIA\Control Panel Client\nvcplui.exe";
            string result = await StartProcess("powershell.exe", "get-appxpackage NVIDIA*");
            try
            {
                Dictionary<string,string> keyValue=new Dictionary<string,string>();
                string[] lines = result.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    int index = line.IndexOf(':');
                    if (index < 0)
                    {
                        continue;
                    }
                    string key = line.Substring(0, index);
                    // Splits at the first colon only, so a value such as an install path keeps its
                    // drive letter. When several packages are listed, later lines overwrite
                    // earlier keys, so the last package's values win.
                    string value = line.Substring(index+1);
                    string key_clear = key.Trim();
                    string value_clear = value.Trim();
                    keyValue[key_clear] = value_clear;
                }
                keyValue.TryGetValue("PackageFamilyName", out string packageFamilyName);
                keyValue.TryGetValue("Name", out string name);
                keyValue.TryGetValue("InstallLocation", out string InstallLocation);
                if (!string.IsNullOrEmpty(packageFamilyName) && !string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(InstallLocation)) {
                    string fileManifest = Path.Combine(InstallLocation, "AppxManifest.xml");
                    if (File.Exists(fileManifest)) {
                        XmlSerializer serializer = new XmlSerializer(typeof(CodeBeautify.Package));
                        CodeBeautify.Package names = new CodeBeautify.Package();
                        using (StreamReader reader = new StreamReader(fileManifest))
                        {
                            names = (CodeBeautify.Package)serializer.Deserialize(reader);
                        }
                        // The launcher argument is "<PackageFamilyName>!<application Id>".
                        string resultStart = await StartProcess("UWPLaunch.exe", packageFamilyName + "!" + names.Applications.Application.Id);
                        if (string.IsNullOrEmpty(resultStart))
                        {
                            return;
                        }
                        else
                        {
                            await AddLog.Add(resultStart);
                        }
                    }
                }
            } catch (Exception ex) 
            {
                await AddLog.Add(ex.Message);                
            }
            
            if (File.Exists(file_nvidia))
            {
                
                Process.Start(file_nvidia);
                return;
            }
            else
            {
                MessageBox.Show("Найдите папку с панелью управления NVidia в:\r" + @"C:\Program Files\WindowsApps" + "\r" + "Соприруйте в:\r" + @"C:\Program Files\NVIDIA\Control Panel Client");
            }


        }

        private void FormForTray_Activated(object sender, EventArgs e)
        {

        }

        private void FormForTray_Deactivate(object sender, EventArgs e)
        {


        }

        private void FormForTray_VisibleChanged(object sender, EventArgs e)
        {

        }

        private void contextMenuStrip1_Opening(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Opens the slider window with the current system speed loaded.
        /// </summary>
        private async void настройкиМышкиToolStripMenuItem_Click(object sender, EventArgs e)
        {
            await FormShow();
        }

        private void _notifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        private void donateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            StartDonate();
        }

        private void _notifyIcon_MouseClick_1(object sender, MouseEventArgs e)
        {

        }
    }
}
