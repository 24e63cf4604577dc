// Stand-in for nspector.Common, the NVIDIA Profile Inspector library over the NVIDIA driver's
// settings (DRS), which can't be had here. The driver's profiles live in a store file (the
// NSPECTOR_STORE variable, else nvidia_drs.txt beside this library) in the text form that
// ExportAllProfilesToNvidiaTextFile writes:
//   Profile "Name"
//       0xSETTINGID = 0xVALUE [predefined]
//   EndProfile
// The first profile is the base profile. Exports write from the store, imports write into it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace nspector.Common
{
    public class NvapiException : Exception
    {
        public NvapiException(string message) : base(message) { }
    }

    public static class DrsServiceLocator
    {
        public static DrsImportService ImportService { get; } = new DrsImportService();
        public static DrsSettingsService SettingService { get; } = new DrsSettingsService();
    }

    public static class DrsSessionScope
    {
        /// <summary>
        /// The store is read anew at every call, so there is no session to keep
        /// </summary>
        public static void DestroyGlobalSession() { }
    }

    public class DrsSettingsService
    {
        public List<string> GetProfileNames(ref string baseProfileName)
        {
            List<DrsProfile> profiles = DrsStore.Load();
            baseProfileName = profiles.Count > 0 ? profiles[0].Name : "";
            return profiles.Select(p => p.Name).ToList();
        }
    }

    public class DrsImportService
    {
        /// <summary>
        /// Writes the store's text form, unlike nspector, where this export writes an XML .nip
        /// file.
        /// </summary>
        public void ExportProfiles(List<string> profileNames, string fileName, bool includePredefined)
        {
            var profiles = DrsStore.Load().Where(p => profileNames.Contains(p.Name)).ToList();
            if (profiles.Count == 0) throw new NvapiException("NVAPI_PROFILE_NOT_FOUND: " + string.Join(", ", profileNames));
            DrsStore.Write(fileName, profiles, includePredefined);
        }

        public void ExportAllProfilesToNvidiaTextFile(string fileName)
        {
            DrsStore.Write(fileName, DrsStore.Load(), true);
        }

        public void ImportAllProfilesFromNvidiaTextFile(string fileName)
        {
            DrsStore.Write(DrsStore.Path, DrsStore.Read(fileName), true);
        }

        /// <summary>
        /// Merges the file's profiles into the store; the error text, empty when all went in
        /// </summary>
        public string ImportProfiles(string nipFileName)
        {
            // Reads the text form here, while nspector imports XML .nip files; given a .nip file,
            // this stub fails on its first line and returns that NvapiException message.
            try
            {
                List<DrsProfile> store = DrsStore.Load();
                foreach (DrsProfile imported in DrsStore.Read(nipFileName))
                {
                    DrsProfile profile = store.FirstOrDefault(p => p.Name == imported.Name);
                    if (profile == null) store.Add(imported);
                    else foreach (var setting in imported.Settings) profile.Settings[setting.Key] = setting.Value;
                }
                DrsStore.Write(DrsStore.Path, store, true);
                return "";
            }
            catch (NvapiException e)
            {
                return e.Message;
            }
        }
    }

    class DrsProfile
    {
        public string Name;
        public Dictionary<uint, (uint Value, bool Predefined)> Settings = new Dictionary<uint, (uint, bool)>();
    }

    static class DrsStore
    {
        public static string Path => Environment.GetEnvironmentVariable("NSPECTOR_STORE")
            ?? System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(DrsStore).Assembly.Location), "nvidia_drs.txt");

        public static List<DrsProfile> Load()
        {
            if (!File.Exists(Path))
            {
                // a driver's fresh store: the base profile with its predefined settings
                var fresh = new DrsProfile { Name = "Base Profile" };
                fresh.Settings[0x1057EB71] = (0, true);
                fresh.Settings[0x10F9DC81] = (1, true);
                Write(Path, new List<DrsProfile> { fresh }, true);
            }
            return Read(Path);
        }

        public static List<DrsProfile> Read(string fileName)
        {
            var profiles = new List<DrsProfile>();
            DrsProfile current = null;
            int number = 0;
            foreach (string raw in File.ReadAllLines(fileName))
            {
                number++;
                string line = raw.Trim();
                if (line.Length == 0) continue;
                if (current == null && line.StartsWith("Profile \"") && line.EndsWith("\""))
                    profiles.Add(current = new DrsProfile { Name = line.Substring(9, line.Length - 10) });
                else if (current != null && line == "EndProfile")
                    current = null;
                else if (current != null && TryParseSetting(line, out uint id, out uint value, out bool predefined))
                    current.Settings[id] = (value, predefined);
                else
                    throw new NvapiException("NVAPI_INVALID_ARGUMENT: " + fileName + " line " + number);
            }
            if (current != null || profiles.Count == 0) throw new NvapiException("NVAPI_INVALID_ARGUMENT: " + fileName + " holds no whole profile");
            return profiles;
        }

        public static void Write(string fileName, List<DrsProfile> profiles, bool includePredefined)
        {
            var text = new StringBuilder();
            foreach (DrsProfile profile in profiles)
            {
                text.AppendLine("Profile \"" + profile.Name + "\"");
                foreach (var setting in profile.Settings.Where(s => includePredefined || !s.Value.Predefined))
                    text.AppendLine(string.Format("    0x{0:X8} = 0x{1:X8}{2}", setting.Key, setting.Value.Value, setting.Value.Predefined ? " predefined" : ""));
                text.AppendLine("EndProfile");
            }
            File.WriteAllText(fileName, text.ToString());
        }

        static bool TryParseSetting(string line, out uint id, out uint value, out bool predefined)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            id = value = 0;
            predefined = words.Length == 4 && words[3] == "predefined";
            return (words.Length == 3 || predefined) && words[1] == "="
                && uint.TryParse(words[0].Replace("0x", ""), NumberStyles.HexNumber, null, out id)
                && uint.TryParse(words[2].Replace("0x", ""), NumberStyles.HexNumber, null, out value);
        }
    }
}
