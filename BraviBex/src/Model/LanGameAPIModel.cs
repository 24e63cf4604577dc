/*
 * Result holder with a long, a bool, an error text and a JSON container.
 */
using Newtonsoft.Json.Linq;

namespace BraviBex.Model
{
    public class LanGameAPIModel
    {
        public long result_long { get; set; }
        public bool result { get; set; }
        public string error { get; set; }
        public JContainer result_object { get; set; }
    }
}
