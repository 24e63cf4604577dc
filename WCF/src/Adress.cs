/*
 * Keeps a fixed list of HTTPS service endpoints in a static array that callers read directly
 * without creating an instance.
 */
using System.Web;

namespace WCF
{
    public class Adress
    {

        public Adress(){}
        /// <summary>
        /// Four entries, all on the same port.
        /// </summary>
        public static string[] adressList = {
                                                "https://wcf.host-one.example:34276",
                                                "https://wcf.host-two.example:34276",
                                                "https://wcf2.host-one.example:34276",
                                                "https://wcf2.host-two.example:34276"
                                            };

    }
}
