/*
 * Models a nested install configuration as a tree of string-valued classes, running from
 * ConfigSteam through InstallConfigStore, Software, Valve and Steam down to string-keyed
 * dictionaries. Every object and collection property has an initializer, so a new root is a
 * complete tree with no null branches and empty strings in place of values. Two parallel trees
 * exist. The Old variants match the current ones except at the Steam level, where Accounts is a
 * single string rather than a dictionary of SteamIDConfig, so a document can be read with
 * whichever shape its Accounts node has.
 */
using System.Collections.Generic;

namespace ClassLibraryTORRETRA
{

    public class ConfigSteam
    {

        public InstallConfigStore InstallConfigStore { get; set; }= new InstallConfigStore();


    }
    /// <summary>
    /// Roots the Old branch; its only difference from ConfigSteam lies in the Accounts member at
    /// the Steam level.
    /// </summary>
    public class ConfigSteamOld
    {

        public InstallConfigStoreOld InstallConfigStore { get; set; } = new InstallConfigStoreOld();


    }

    public class InstallConfigStore
    {
        public Software Software { get; set; } = new Software();
        public Authentication Authentication { get; set; } = new Authentication();
        public streaming streaming { get; set; } = new streaming();
        public Music Music { get; set; } = new Music();
        public string SDL_GamepadBind { get; set; } = "";
    }
    /// <summary>
    /// Matches InstallConfigStore except that Software is a SoftwareOld. Authentication, streaming
    /// and Music are the same types in both trees.
    /// </summary>
    public class InstallConfigStoreOld
    {
        public SoftwareOld Software { get; set; } = new SoftwareOld();
        public Authentication Authentication { get; set; } = new Authentication();
        public streaming streaming { get; set; } = new streaming();
        public Music Music { get; set; } = new Music();
        public string SDL_GamepadBind { get; set; } = "";
    }

    public class Software
    {
        public Valve Valve { get; set; } = new Valve();
    }
    public class SoftwareOld
    {
        public ValveOld Valve { get; set; } = new ValveOld();
    }

    public class Valve
    {
        public Steam Steam { get; set; } = new Steam();
    }
    public class ValveOld
    {
        public SteamOld Steam { get; set; } = new SteamOld();
    }

    public class Steam
    {
        public string AutoUpdateWindowEnabled { get; set; } = "";
        public string ipv6check_http_state { get; set; } = "";
        public string ipv6check_udp_state { get; set; } = "";
        public string RecentWebSocket443Failures { get; set; } = "";
        public string RecentWebSocketNon443Failures { get; set; } = "";
        public string RecentUDPFailures { get; set; } = "";
        public string RecentTCPFailures { get; set; } = "";
        public string NoSavePersonalInfo { get; set; } = "";
        public ShaderCacheManager ShaderCacheManager { get; set; } = new ShaderCacheManager();
        /// <summary>
        /// The keys are whatever strings the source document uses and are not checked here. Each
        /// value type sets its own defaults, for example LastPingTimestamp starts as "0".
        /// </summary>
        public Dictionary<string, CMWebSocket> CMWebSocket { get; set; } = new Dictionary<string, CMWebSocket>();
        public string CellIDServerOverride { get; set; } = "";
        public string MTBF { get; set; } = "";
        public string cip { get; set; } = "";
        public string SurveyDate { get; set; } = "";
        public string SurveyDateVersion { get; set; } = "";
        public string SurveyDateType { get; set; } = "";
         public Dictionary<string,depots> depots { get; set; } = new Dictionary<string,depots>();
        public string Rate { get; set; } = "";
        public string LastConfigstoreUploadTime { get; set; } = "";
        public string RecentDownloadRate { get; set; } = "";
        /// <summary>
        /// This is the one member whose type differs from SteamOld, where Accounts is a plain
        /// string.
        /// </summary>
        public Dictionary<string,SteamIDConfig> Accounts { get; set; } = new Dictionary<string,SteamIDConfig>();
    }
    public class SteamOld
    {
        public string AutoUpdateWindowEnabled { get; set; } = "";
        public string ipv6check_http_state { get; set; } = "";
        public string ipv6check_udp_state { get; set; } = "";
        public string RecentWebSocket443Failures { get; set; } = "";
        public string RecentWebSocketNon443Failures { get; set; } = "";
        public string RecentUDPFailures { get; set; } = "";
        public string RecentTCPFailures { get; set; } = "";
        public string NoSavePersonalInfo { get; set; } = "";
        public ShaderCacheManager ShaderCacheManager { get; set; } = new ShaderCacheManager();
        public Dictionary<string, CMWebSocket> CMWebSocket { get; set; } = new Dictionary<string, CMWebSocket>();
        public string CellIDServerOverride { get; set; } = "";
        public string MTBF { get; set; } = "";
        public string cip { get; set; } = "";
        public string SurveyDate { get; set; } = "";
        public string SurveyDateVersion { get; set; } = "";
        public string SurveyDateType { get; set; } = "";
        public Dictionary<string, depots> depots { get; set; } = new Dictionary<string, depots>();
        public string Rate { get; set; } = "";
        public string LastConfigstoreUploadTime { get; set; } = "";
        public string RecentDownloadRate { get; set; } = "";
        /// <summary>
        /// A plain string defaulting to "", where Steam.Accounts is a dictionary of SteamIDConfig.
        /// </summary>
        public string Accounts { get; set; } = "";
    }

    public class SteamIDConfig
    {
        public string SteamID { get; set; } = "";
    }

    public class CMWebSocket
    {
        /// <summary>
        /// Defaults to "0" rather than "", unlike the other string members in this file.
        /// </summary>
        public string LastPingTimestamp { get; set; } = "0";
    }

    public class depots
    {
        public string decryptionKey { get; set; } = "";
    }

    public class ShaderCacheManager
    {
        public string HasCurrentBucket { get; set; } = "";
        public string CurrentBucketGPU { get; set; } = "";
        public string CurrentBucketDriver { get; set; } = "";
    }

    public class Authentication
    {
        public Dictionary<string,string> RememberedMachineID { get; set; } = new Dictionary<string,string>();
    }

    public class streaming
    {
        public string ClientID { get; set; } = "";

    }

    public class Music
    {
        public LocalLibrary LocalLibrary { get; set; } = new LocalLibrary();
    }
    public class LocalLibrary
    {
        /// <summary>
        /// Maps string keys to string values directly; the separate Directories class with its list
        /// field is not the type used here.
        /// </summary>
        public Dictionary<string, string> Directories { get; set; } = new Dictionary<string, string>();
    }

    public class Directories
    {
        /// <summary>
        /// A public field rather than a property, initialized to an empty list.
        /// </summary>
        public List<string> directory = new List<string>();
    }
}
