/*
 * Response envelope with a status flag and a JSON data container.
 */
using Newtonsoft.Json.Linq;

namespace BraviBex.Model
{
    public class LanGameAPI_Shema
    {
        public bool status { get; set; }
        public JContainer data { get; set; }
    }
}
