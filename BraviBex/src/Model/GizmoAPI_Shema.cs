/*
 * Response envelope carrying a version, status code text, a message, an error flag and a JSON
 * result.
 */
using Newtonsoft.Json.Linq;

namespace BraviBex.Model
{
    public class GizmoAPI_Shema
    {
        public string version { get; set; }
        public JContainer result { get; set; }
        public string httpStatusCode { get; set; }
        public string message { get; set; }
        public bool isError { get; set; }
    }
}
