/*
 * Holds an app's state as nested objects whose values are all strings. AppManifesSteam wraps one
 * AppState, which carries identity, install and update fields plus two sub-objects of identical
 * shape for language and beta key.
 */
namespace ClassLibraryTORRETRA
{
    public class AppManifesSteam
    {
        /// <summary>
        /// Has no initializer, so AppState is null until a caller assigns it or a reader fills it
        /// in.
        /// </summary>
        public AppState AppState { get; set; }

    }
    public class AppState
    {
        public UserConfigAppManifesSteam UserConfig { get; set; } = new UserConfigAppManifesSteam();
        public MountedConfigAppManifesSteam MountedConfig { get; set; } = new MountedConfigAppManifesSteam();
        public string appid {  get; set; }
        public string Universe { get; set; }
        public string LauncherPath { get; set; }
        public string name { get; set; }
        public string StateFlags { get; set; }
        public string installdir { get; set; }
        public string LastUpdated { get; set; }
        public string SizeOnDisk { get; set; }
        public string StagingSize { get; set; }
        public string buildid { get; set; }
        public string LastOwner { get; set; }
        /// <summary>
        /// DownloadType and UpdateResult start as "1" and "0". Every other string in AppState
        /// starts null, while UserConfig and MountedConfig start as new, non-null objects.
        /// </summary>
        public string DownloadType { get; set; } = "1";
        public string UpdateResult { get; set; } = "0";
        public string AutoUpdateBehavior { get; set; }
        public string AllowOtherDownloadsWhileRunning { get; set; }
        public string ScheduledAutoUpdate { get; set; }
    }
    public class UserConfigAppManifesSteam
    {
        public string language { get; set; } = string.Empty;
        public string BetaKey { get; set; } = string.Empty;
    }
    public class MountedConfigAppManifesSteam
    {
        public string language { get; set; } = string.Empty;
        public string BetaKey { get; set; } = string.Empty;
    }



}
