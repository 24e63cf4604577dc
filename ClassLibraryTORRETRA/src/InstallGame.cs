/*
 * Pairs a library path with a game path, both defaulting to empty strings.
 */
namespace ClassLibraryTORRETRA
{
    public class InstallGame
    {
        public string PathLiberty { get; set; } = "";
        public string PathGame { get; set; } = "";
    }

}
