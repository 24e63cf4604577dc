using RestSharp;

namespace BraviBex.Model
{
    /// <summary>
    /// Holds a request's URL, its body text and its RestSharp HTTP method together.
    /// </summary>
    public class Rest_Contener
    {
        public string url;
        public string data;
        public Method method;
    }
}
