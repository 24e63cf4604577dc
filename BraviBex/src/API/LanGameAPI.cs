/*
 * A LanGame API client built on RestSharp. The constructor fixes the base address and default
 * headers once. Each public method fills a Rest_Contener with a path and verb and hands it to one
 * of two private senders, then converts the returned JSON node to a model with the shared
 * jsonSerializer. Http handles public_api replies wrapped in an envelope, and HttpLocal handles
 * ShowConfig, whose body is the payload itself. Both senders throw on any status other than 200,
 * so a public method returns only after a 200 reply.
 */
using MyLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using BraviBex.Model;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace BraviBex.API
{
    /// <summary>
    /// Client for the LanGame public API; the key, if given, goes on every request as X-API-KEY.
    /// </summary>
    public class LanGameAPI
    {
        /// <summary>
        /// Created once in the constructor and reused by both senders, so the default headers added
        /// there go on each request.
        /// </summary>
        private RestSharp.RestClient RestClient; //создание клиента
        /// <summary>
        /// Used when parsing the raw response string. Include keeps explicit JSON nulls, and
        /// Populate fills absent members with their declared defaults.
        /// </summary>
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };
        /// <summary>
        /// Used by ToObject in the second step, from the parsed JSON node to the model type, with
        /// the same null and default handling as serializerSettings.
        /// </summary>
        JsonSerializer jsonSerializer = new JsonSerializer()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };

        /// <summary>
        /// Request paths are relative, so host must be the base address they are appended to.
        /// </summary>
        public LanGameAPI(string host, string x_api_key)
        {
            // These numbered log lines trace how far construction got.
            AddLog.Insert("20" + host);
            var options = new RestClientOptions(host);
            AddLog.Insert("21");
            this.RestClient = new RestSharp.RestClient(options);
            AddLog.Insert("22");
            // Each request made through this client carries this header, so it is added once here.
            RestClient.AddDefaultHeader("Accept", "application/json");
            AddLog.Insert("23");
            // A null or empty key leaves the X-API-KEY header off entirely rather than sending it
            // blank.
            if (string.IsNullOrEmpty(x_api_key) == false)
                RestClient.AddDefaultHeader("X-API-KEY", x_api_key);
        }

        /// <summary>
        /// Unwraps the "status"/"data" envelope, so result can be false even on HTTP 200.
        /// </summary>
        private async Task<LanGameAPIModel> Http(Rest_Contener rest_Contener)
        {
            LanGameAPIModel output = new LanGameAPIModel();

            RestRequest request = new RestRequest(rest_Contener.url, rest_Contener.method);

            // None of the public methods in this class set data, so their requests go out with no
            // body.
            if(rest_Contener.data != null)
            {
                request.AddBody(rest_Contener.data, "application/json");
            }

            var response = await RestClient.ExecuteAsync(request);

            // Non-200 replies are logged and thrown as ArgumentNullException with the body as
            // message.
            if (response.StatusCode == HttpStatusCode.OK)
            {
                LanGameAPI_Shema langameAPI_Shema = Newtonsoft.Json.JsonConvert.DeserializeObject<LanGameAPI_Shema>(response.Content, serializerSettings);
                output.result = langameAPI_Shema.status;
                // Only the data node is kept, so callers convert the payload and never the
                // envelope around it.
                output.result_object = langameAPI_Shema.data;
            }
            else
            {
                output.result = false;
                output.error = response.Content;
                // The path and the body are logged before the throw, so the return below is
                // reached only on a 200 reply.
                await AddLog.InsertAsync($"LanGameAPI:{rest_Contener.url}error{output.error}");
                throw new ArgumentNullException(output.error);
            }
            return output;
        }



        /// <summary>
        /// Takes the whole response body as JSON with no envelope, and adds the transport error
        /// message to the logged error.
        /// </summary>
        private async Task<LanGameAPIModel> HttpLocal(Rest_Contener rest_Contener)
        {
            LanGameAPIModel output = new LanGameAPIModel();

            RestRequest request = new RestRequest(rest_Contener.url, rest_Contener.method);

            if (rest_Contener.data != null)
            {
                request.AddBody(rest_Contener.data, "application/json");
            }

            var response = await RestClient.ExecuteAsync(request);

            if (response.StatusCode == HttpStatusCode.OK)
            {
                // Parsing into JContainer accepts either an object or an array as the top-level
                // body for later conversion.
                JContainer answ = Newtonsoft.Json.JsonConvert.DeserializeObject<JContainer>(response.Content, serializerSettings);
                output.result = true;
                output.result_object = answ;
            }
            else
            {
                output.result = false;
                // When no reply arrives at all, Content can be empty, so ErrorMessage is what
                // carries the cause into the log.
                output.error = response.Content + response.ErrorMessage;
                await AddLog.InsertAsync($"LanGameAPI:{rest_Contener.url}error{output.error}");
                throw new ArgumentNullException(output.error);
            }
            return output;
        }

        public async Task<LocalStatus> ShowConfig()
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            rest_Contener.url = "/F5/ShowConfig";
            rest_Contener.method = Method.Get;
            // Goes through HttpLocal, so the whole body maps onto LocalStatus.
            var model = await HttpLocal(rest_Contener);
            return model.result_object.ToObject<LocalStatus>(jsonSerializer);
        }

        public async Task<List<TariffsTypeGroupsResponse>> GetAllProducts()
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            rest_Contener.url = "/public_api/tariffs/types_groups/list";
            rest_Contener.method = Method.Get;
            // Goes through Http, so only the envelope's data node becomes the list.
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<List<TariffsTypeGroupsResponse>>(jsonSerializer);
        }

        /// <summary>
        /// One page of guest sessions, 100 per page by default; pages are numbered from 1 as the
        /// caller uses them.
        /// </summary>
        public async Task<List<GuestSessionsResponse>> GetGuestSessionsResponse(int page, int limit = 100)
        {
            Rest_Contener rest_Contener = new Rest_Contener();
            // For example, page 2 with the default limit builds
            // "/public_api/guests/sessions?page_limit=100&page=2".
            rest_Contener.url = $"/public_api/guests/sessions?page_limit={limit}&page={page}";
            rest_Contener.method = Method.Get;
            var model = await Http(rest_Contener);
            return model.result_object.ToObject<List<GuestSessionsResponse>>(jsonSerializer);
        }
    }
}
