/*
 * Finds the token for the server connection. A plain token in the INI file is used first.
 * Otherwise the token is fetched from the configured server, or taken from an INI entry encrypted
 * with the `wmic` value. A newly obtained token is stored encrypted, and the fetch from the server
 * also requests a subscription token.
 */
using INIFile;
using INIFile.Files;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using UtilityUC;
using System.IO;
using static WCF.ConnectSettings;

namespace BraviBex
{
    public class TokenManager
    {
        RentalGamesIni _rentalGamesIni;
        /// <summary>
        /// Key for encrypting and decrypting the stored token.
        /// </summary>
        string _wmic = "";

        /// <summary>
        ///  Token Manager Constructor
        /// </summary>
        /// <param name="pathSettings">Path to Setting INI</param>
        public TokenManager(string wmic,string pathSettings = "")
        {
            _rentalGamesIni = new RentalGamesIni(pathSettings);
            _wmic = wmic;
        }

        /// <summary>
        /// Get Auth Token 
        /// Get from Server
        /// if not Server Settings get Crypt token in INI
        /// save Token
        /// </summary>
        /// <returns>Token</returns>
        /// <exception cref="TokenServerAndEncryptEmptyException"></exception>
        public async Task<TokensServerAuth> GetAuthToken()
        {



            // A non-empty plain token is returned unchanged, together with an empty subscription
            // token.
            string token = _rentalGamesIni.Token;
            string authServerPlusToken = "";
            if (string.IsNullOrEmpty(token))
            {
                string serverIp = _rentalGamesIni.ServerIpAddress;
                int serverPort = _rentalGamesIni.ServerPort;
                // if no Server Settings - old compability
                if (!string.IsNullOrEmpty(serverIp) && (serverPort>0))
                {
                    // This branch runs only when both an address and a positive port are set.
                    RgAuthClient client = new RgAuthClient(_rentalGamesIni);
                    string getToken = await client.GetToken();

                    if (string.IsNullOrEmpty(getToken))
                    {
                        // When the server gives no token, the encrypted INI copy is used instead.
                        // Only here does having neither token throw.
                        token = GetEncryptToken();
                        if (string.IsNullOrEmpty(token))
                        {
                            throw new TokenServerAndEncryptEmptyException("Server settings and empty token");
                        }
                    }
                    else
                    {
                        // The plain INI token is cleared because an encrypted copy replaces it
                        // below.
                        _rentalGamesIni.Token = "";
                        token = getToken;
                        authServerPlusToken = await new RgAuthClient(_rentalGamesIni).GetSubscriptionToken();
                    }

                    // Runs for both the fetched and the decrypted token, so a decrypted token is
                    // encrypted again and stored.
                    if (!string.IsNullOrEmpty(token))
                    {
                        SetEncryptToken(token);
                    }

                }
                else
                {
                    // Without server settings, an empty or missing encrypted value returns an
                    // empty token and throws nothing.
                    token = GetEncryptToken();
                }

            }



            return  new TokensServerAuth()
            {
                Token = token,
                AuthServerPlusToken = authServerPlusToken,
                
            };
        }

        /// <summary>
        /// Return Decrypt token from INI
        /// </summary>
        /// <returns>Decrypt token from INI</returns>
        /// <exception cref="TokenCryptErrorException"></exception>
        private string GetEncryptToken()
        {
            string token = "";
            string encryptToken = _rentalGamesIni.TokenEncrypt;
            // Returns an empty string without decrypting when nothing is stored.
            if (!String.IsNullOrEmpty(encryptToken))
            {
                try
                {
                    token = StringCipherUtility.Decrypt(encryptToken, _wmic);
                }
                catch (Exception e)
                {
                    // Any decryption failure is rethrown as `TokenCryptErrorException`, with the
                    // message prefixed by "Decrypt: ".
                    throw new TokenCryptErrorException("Decrypt: " + e.Message);
                }
            }
            return token;
        }

        /// <summary>
        /// Set Encrypt token and save INI
        /// </summary>
        /// <param name="token"></param>
        private void SetEncryptToken(string token)
        {
            try
            {
                // Writes the result back through the `TokenEncrypt` property. Encryption failures
                // are rethrown with the prefix "Encrypt: ".
                string encryptToken = StringCipherUtility.Encrypt(token, _wmic);
                _rentalGamesIni.TokenEncrypt = encryptToken;
            }
            catch (Exception e)
            {
                throw new TokenCryptErrorException("Encrypt: " + e.Message);
            }
        }
    }
    public class TokenCryptErrorException:Exception
    {
        public TokenCryptErrorException(string message) : base(message)
        { }
    }
    public class TokenServerAndEncryptEmptyException : Exception
    {
        public TokenServerAndEncryptEmptyException(string message) : base(message)
        { }
    }
        
    /// <summary>
    /// Holds the results of `GetAuthToken`. `AuthServerPlusToken` is filled only when the token
    /// came from the server.
    /// </summary>
    public class TokensServerAuth
    {
        public string Token { get; set; } = string.Empty;
        public string AuthServerPlusToken { get; set; } = string.Empty;
    }
}
