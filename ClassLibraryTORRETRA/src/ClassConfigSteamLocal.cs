/*
 * Models a local machine-user configuration as a chain of objects, each created by its
 * initializer, ending in ConnectCache, a string-to-string dictionary. A new ConfigSteamLocal can
 * therefore be walked down to ConnectCache without null checks.
 */
using System.Collections.Generic;

namespace ClassLibraryTORRETRA
{
    public class ConfigSteamLocal
    {
       public MachineUserConfigStore MachineUserConfigStore { get; set; } = new MachineUserConfigStore();
    }
    public class MachineUserConfigStore
    {
      public SoftwareLocal Software { get; set; } = new SoftwareLocal();
    }
    public class SoftwareLocal
    {
        public ValveLocal Valve { get; set; } = new ValveLocal();
    }
    public class ValveLocal { 
        public SteamLocal Steam { get; set; } = new SteamLocal();
    }
    public class SteamLocal
    {
        public Dictionary<string,string> ConnectCache { get; set; } = new Dictionary<string, string>();
    }

}
