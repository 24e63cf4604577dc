/*
 * Compares and normalizes dotted version strings. VerCompare checks a string against this
 * assembly's version using System.Version, while ComparisonVer compares two strings part by part
 * on the number lists that ConvertVer builds. VersionReplase strips a free-form string down to
 * digits and single dots so that it can then be parsed. Each method returns an already completed
 * task, so awaiting them involves no real waiting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ClassLibraryTORRETRA
{
    public class MyVersion
    {
        public List<long> version { get; set; } = new List<long>();
        public static async Task<int> VerCompare(string ver)
        {
            // System.Version throws on strings that are not two to four numeric parts, and it
            // treats missing parts as -1, so "1.2" compares lower than 1.2.0.0. A positive result
            // means ver is newer than the assembly.
            Version vresion = new Version(ver);
            Version verlocal = Assembly.GetExecutingAssembly().GetName().Version;
            return await Task.FromResult(vresion.CompareTo(verlocal));
        }

        public static async Task<long> ComparisonVer(string ver,string ver2)
        {
            long result= 0;
            MyVersion version1 = await MyVersion.ConvertVer(ver);
            MyVersion version2 = await MyVersion.ConvertVer(ver2);
            int count = 0;

            if (version1.version.Count() < version2.version.Count()) {
                count = version2.version.Count();
            }
            else
            {
                count = version1.version.Count();
            }

                // Missing trailing parts read as 0 through ElementAtOrDefault, so "1.2" equals
                // "1.2.0". The result is the difference at the first unequal part, not just its
                // sign: "1.10" against "1.9" gives 1, and "2.5" against "2.1" gives 4.
                for (int i = 0; i < count; i++) {
                long val1 = 0;
                long val2 = 0;
                val1 = version1.version.ElementAtOrDefault(i);
                val2 = version2.version.ElementAtOrDefault(i);

                result = val1 - val2;

                if (result != 0)
                {
                    break;
                }        
            }

            return await Task.FromResult(result);
        }

        public static async Task<MyVersion> ConvertVer(string ver)
        {
            // Null or empty input becomes [0], and any part that does not parse as a long becomes
            // 0, so "1.beta.3" yields [1, 0, 3].
            if(string.IsNullOrEmpty(ver)) ver= "0";
            MyVersion myVersion = new MyVersion();
            myVersion.version = new List<long>();
            string[] ver_mas = ver.Split(new char[] { '.' });
            foreach (string item in ver_mas)
            {
                if (long.TryParse(item, out long result))
                {
                    myVersion.version.Add(result);
                }
                else
                {
                    myVersion.version.Add(0);
                }

            }
            return await Task.FromResult(myVersion);
        }

        public static async Task<string> VersionReplase(string ver_str)
        {
            ver_str = ver_str.Replace("-", ".");
            // After dashes become dots, only single ASCII digits and dots survive, so "v1.2-beta3"
            // becomes the sequence 1 . 2 . 3.
            string[] matches = Regex.Matches(ver_str, "[0-9]|[.]").Cast<Match>().Select(m => m.Value).ToArray();

            bool fistDig = false;
            bool addtocka = false;
            List<char> newlist = new List<char>();

            foreach (var item in matches)
            {
                char chc = char.Parse(item);
                if (!fistDig)
                {
                    if (char.IsDigit(chc))
                    {
                        newlist.Add(chc);
                        fistDig = true;
                    }
                }
                else
                {
                    // Dots are held back and written only before the next digit. This drops
                    // leading and trailing dots and collapses runs, so "..1..2." gives "1.2".
                    // Letters between digits vanish without leaving a separator, so "1a2" gives
                    // "12".
                    if (chc == '.')
                    {
                        addtocka = true;
                    }
                    else
                    {
                        if (addtocka)
                        {
                            newlist.Add('.');
                            addtocka = false;
                        }
                        newlist.Add(chc);
                    }
                }


            }

            string ver = String.Join("", newlist);

            return await Task.FromResult(ver);
        }
    }
}
