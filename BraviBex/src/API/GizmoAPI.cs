/*
 * Wraps the Gizmo REST API over RestSharp with HTTP basic authentication set once per client.
 * Every endpoint method fills a Rest_Contener and sends it through Http. Http unwraps the JSON
 * envelope's result token, and the typed methods convert that token with jsonSerializer. Lookups
 * chain from a MAC address to a host id, then to the active user on that host, then to that user's
 * product time. A non-200 reply never yields a value: Http logs it and throws.
 */
using MyLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using BraviBex.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace BraviBex.API
{
    class GizmoAPI
    {
        private RestSharp.RestClient RestClient; //создание клиента

        /// <summary>
        /// Used for the whole envelope in Http. With Populate, members missing from the JSON take
        /// their DefaultValueAttribute values.
        /// </summary>
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };
        /// <summary>
        /// Same options as serializerSettings, but in the form ToObject needs when converting the
        /// result token.
        /// </summary>
        JsonSerializer jsonSerializer = new JsonSerializer()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };

        public GizmoAPI(string host, string login ,string pass)
        {
            var options = new RestClientOptions(host)
            {
                Authenticator = new HttpBasicAuthenticator(login, pass)
            };
            this.RestClient = new RestSharp.RestClient(options);
        }

        /// <summary>
        /// Adds a JSON body only when data is set, so GET requests go without one. Only status 200
        /// counts as success. Any other status, including other 2xx codes, logs the body and throws
        /// ArgumentNullException carrying it. A result of false is therefore never returned.
        /// </summary>
        private async Task<GizmoAPIModel> Http(Rest_Contener rest_Contener)
        {
            GizmoAPIModel output = new GizmoAPIModel();

            RestRequest request = new RestRequest(rest_Contener.url, rest_Contener.method);

            if (rest_Contener.data != null)
            {
                request.AddBody(rest_Contener.data, "application/json");
            }

            var response = await RestClient.ExecuteAsync(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                GizmoAPI_Shema gizmoAPI_Shema = Newtonsoft.Json.JsonConvert.DeserializeObject<GizmoAPI_Shema>(response.Content, serializerSettings);
                output.result = true;
                output.result_object = gizmoAPI_Shema.result;
            }
            else
            {
                output.result = false;
                output.error = response.Content;
                await AddLog.InsertAsync($"GizmoAPI:{rest_Contener.url}error{output.error}");
                throw new ArgumentNullException(output.error);
            }
            return output;
        }

        public async Task<List<HostComputer>> GetHostComputers()
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            rest_Contener.url = "/api/hostcomputers";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<List<HostComputer>>(jsonSerializer);
        }

        /// <summary>
        /// Returns the id of the first non-deleted host whose MAC matches, or 0.
        /// </summary>
        public async Task<int> GetHostId(string macHost)
        {
            int output = 0;
            List<HostComputer> models = await this.GetHostComputers();

            foreach (var item in models)
            {
                // Separators are stripped from the stored MAC: "AA-BB-CC-DD-EE-FF" becomes
                // "AABBCCDDEEFF". The comparison is case-sensitive, so macHost must be given
                // without separators and in the same letter case.
                if (item.macAddress.Replace("-", "").Replace(":","") == macHost && item.isDeleted == false)
                {
                    output = item.id;
                    break;
                }
            }
            return output;
        }

        public async Task<List<UserSessionsActive>> GetUserSessionsActive()
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            rest_Contener.url = "/api/usersessions/active";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<List<UserSessionsActive>>(jsonSerializer);
        }

        /// <summary>
        /// Returns the user of the first active session on hostId, or 0 when the host has none.
        /// </summary>
        public async Task<int> GetUserSessionsActive(int hostId)
        {
            int output = 0;
            List<UserSessionsActive> models = await this.GetUserSessionsActive();

            foreach (UserSessionsActive item in models)
            {
                if(item.hostId == hostId)
                {
                    output = item.userId;
                    break;
                }
            }
            return output;
        }

        public async Task<List<UserProductTime>> GetProductTimeApi(int userId)
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            rest_Contener.url = "/api/users/" + userId.ToString() + "/producttime";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<List<UserProductTime>>(jsonSerializer);
        }

        public async Task<ProductPagedList> GetAllProducts()
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            // The query string sets Limit=100, and no further request is made for more products.
            rest_Contener.url = "/api/v2.0/products?IsDeleted=false&Limit=100";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<ProductPagedList>(jsonSerializer);
        }

        public async Task<ProductPagedList> GetAllProducts(ProductTypeinteger productType)
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            // Sends the numeric product type, e.g. paket becomes 1.
            rest_Contener.url = "/api/v2.0/products?ProductType=" + ((int)productType).ToString() + "&IsDeleted=false&Limit=100";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<ProductPagedList>(jsonSerializer);
        }

        /// <summary>
        /// Keeps only non-deleted product time bought before DateTime.Now and expiring after it,
        /// compared in local time.
        /// </summary>
        public async Task<List<string>> GetProductTime(int userId)
        {
            List<string> output = new List<string>();
            List<UserProductTime> userProductTimes = await this.GetProductTimeApi(userId);
            foreach (UserProductTime product in userProductTimes)
            {
                if (product.isDeleted == false && product.purchaseDate <= DateTime.Now && product.expiryDate > DateTime.Now)
                {
                    output.Add(product.productName);
                }
            }
            return output;
        }
    }
}
