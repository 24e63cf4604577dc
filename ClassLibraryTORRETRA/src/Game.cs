/*
 * Represents a game whose identity is its Id alone.
 */
namespace ClassLibraryTORRETRA
{
    public class Game
    {
        public string Id{ get; set; }
        public string Name{ get; set; }
        public string Platform{ get; set; }
        public string Path{ get; set; }

        /// <summary>
        /// Equality ignores Name, Platform and Path, so two games with the same Id are equal,
        /// including when both Ids are null.
        /// </summary>
        public override bool Equals(object obj)
        {
            Game m = obj as Game;
            if (m != null)
                return Id == m.Id;
            return false;
        }

        /// <summary>
        /// Id must be non-null before the object is hashed, for example as a dictionary key.
        /// </summary>
        public override int GetHashCode() =>
             Id.GetHashCode();


    }
}
