/*
 * Pairs a process name with a hash string.
 */
namespace ClassLibraryTORRETRA
{
    public class ProcessList
    {
        public string name { get; set; }
        public string hash { get; set; }
    }
}
