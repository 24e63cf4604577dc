/*
 * Data holder for the state of the local machine: lock and input-blocking flags, power-saving and
 * UWF settings, Windows session and guest identifiers, remaining time, launcher paths, and a
 * hardware inventory in SystemConfig. These classes only store values and hold no logic.
 */
using System;


using System.Windows.Forms;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Microsoft.Win32;

namespace BraviBex.Model
{
    public class LocalStatus
    {

        public bool isLock { get; set; }
        public int MonitorPowerSaving { get; set; }
        public int PCPowerSaving { get; set; }
        public string Domain { get; set; }
        public bool BlockUsbStor { get; set; }
        public int HDD_Defender { get; set; }
        public int UWFSwapFragmentation { get; set; }
        public int PagefileSize { get; set; }
        public int UWFOverlaySize { get; set; }
        /// <summary>
        /// The three UWF arrays are null until something assigns them; nothing here creates them.
        /// </summary>
        public string[] UWF_ExcludedFiles { get; set; }
        public string[] UWF_ExcludedRegistry { get; set; }
        public string[] UWF_ProtectedDrives { get; set; }

        /// <summary>
        /// Hardware inventory. It and its nested arrays stay null until set.
        /// </summary>
        public Systemconfig SystemConfig { get; set; }
        public string version { get; set; }

        /// <summary>
        /// UUID получаем после авторизации 
        /// </summary>
        public string UUID { get; set; }
        public int countAttemptsLanGameLockerFormNotStart { get; set; }
        public int countAttemptLanGameNotifyIconNotStart { get; set; }

        public int UserSessionID_Windows { get; set; }
        public string UserSessionIDNAme_Windows { get; set; }
        public bool TimerCheckSession { get; set; }
        public bool tehnicalTime { get; set; }
        /// <summary>
        /// guest_id and old_guest_id are separate integers, and nothing in this class copies one
        /// into the other.
        /// </summary>
        public int guest_id { get; set; }
        /// <summary>
        /// Переменная отвечает за то чтобы пользователь при выключении ПК мог перезайти в систему без кредита
        /// </summary>
        public int old_guest_id { get; set; }
        public int pause_session { get; set; }
        /// <summary>
        /// Текст для блокируещего окошка о том что у польщователя закончилось время
        /// </summary>
        public string endOfTimeText { get; set; }
        public int remainTime { get; set; }
        public int currentSessionID { get; set; }
        public bool blockMouseAndKeyboard { get; set; }
        /// <summary>
        /// LastActiveTimeWSCurrent holds a DateTime, while LastActiveTimeWS further down holds an
        /// int. They are separate properties.
        /// </summary>
        public DateTime LastActiveTimeWSCurrent { get; set; }
        /// <summary>
        /// These path properties are typed as object, so they can hold any value, including null.
        /// Readers must check the runtime type.
        /// </summary>
        public object Steam_path { get; set; }
        public object BattleNet_path { get; set; }
        public object Origin_path { get; set; }
        public bool UnLockByHandPassword { get; set; }
        public string RemoteConnectionString { get; set; }
        /// <summary>
        /// This is distinct from BlockUsbStor above, because C# names are case-sensitive. Setting
        /// one leaves the other unchanged.
        /// </summary>
        public bool blockUsbStor { get; set; }
        public bool alredyGetServerConfig { get; set; }
        public int LastActiveTimeWS { get; set; }
        public bool ShowEndSessionNotify { get; set; }
        public int AutoRebootAfterSessionEnd { get; set; }
        public int CloseCallByEnter { get; set; }

        /// <summary>
        /// The global entries are typed object, while the local ones are strings.
        /// </summary>
        public object[] global_advertisement_file_exist { get; set; }
        public string[] local_advertisement_file_exist { get; set; }

        public bool SD_isInstalled { get; set; }
        public bool SD_C_inShadowMode { get; set; }
    }

    /// <summary>
    /// Hardware snapshot. Parts that can occur several times, such as disks, memory and network
    /// adapters, are arrays; single parts such as the processor are objects; VIDEOCARD holds plain
    /// strings.
    /// </summary>
    public class Systemconfig
    {
        public FREE_SPACE[] FREE_SPACE { get; set; }
        public NETWORK[] NETWORK { get; set; }
        public BASEBOARD BASEBOARD { get; set; }
        public MEMORY[] MEMORY { get; set; }
        public PROCESSOR PROCESSOR { get; set; }
        public DISK_DRIVE[] DISK_DRIVE { get; set; }
        public string[] VIDEOCARD { get; set; }
        public WINDOWS WINDOWS { get; set; }

        /// <summary>
        /// Temperatures are stored as whole numbers.
        /// </summary>
        public int CPU_Temp { get; set; }
        public int GPU_Temp { get; set; }
    }

    public class BASEBOARD
    {
        public string Product { get; set; }
        public string SerialNumber { get; set; }
    }

    public class PROCESSOR
    {
        public string Name { get; set; }
        public string ProcessorId { get; set; }
    }

    public class WINDOWS
    {
        public string Name { get; set; }
        public bool IsActivated { get; set; }
        public string Version { get; set; }
    }

    public class FREE_SPACE
    {
        public string Caption { get; set; }
        /// <summary>
        /// Free space is kept as text, not a number, as are the network Speed, memory Capacity and
        /// disk Size below.
        /// </summary>
        public string FreeSpace { get; set; }
    }

    public class NETWORK
    {
        public string Name { get; set; }
        public string Speed { get; set; }
        public string MACAddress { get; set; }
    }

    public class MEMORY
    {
        public string Manufacturer { get; set; }
        public string PartNumber { get; set; }
        public string SerialNumber { get; set; }
        public string Capacity { get; set; }
    }

    public class DISK_DRIVE
    {
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public string Size { get; set; }
    }
}
