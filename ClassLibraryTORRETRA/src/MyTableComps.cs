/*
 * Row record for a computer table holding id, name, IP and status.
 */
namespace ClassLibraryTORRETRA
{
    public class MyTableComps
    {
        /// <summary>
        /// Declaring this constructor removes the implicit parameterless one, so every instance
        /// must be built with all four values.
        /// </summary>
        public MyTableComps(int id, string name_comp, string ip_comp, string status)
        {
            this.id = id;
            this.name_comp = name_comp;
            this.ip_comp = ip_comp;
            this.status = status;
        }

        public int id { get; set; }
        public string name_comp { get; set; }
        public string ip_comp { get; set; }
        public string status { get; set; }
    }

}
