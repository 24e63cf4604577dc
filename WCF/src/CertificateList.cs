/*
 * Declares an empty class that holds no state beyond a parameterless constructor.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace WCF
{
    public  class CertificateList
    {
        public CertificateList()
        { }

    
    }
}
