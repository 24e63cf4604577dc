/*
 * Reads the local agent's configuration with HttpClient. ShowConfig supplies only a path in a
 * Rest_Contener, and HttpLocal prefixes the fixed local address, sends the request and parses the
 * body as JContainer. ShowConfig then converts that node to LocalStatus with jsonSerializer. Any
 * status other than 200 is logged and thrown.
 */
using MyLog;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using BraviBex.Model;
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace BraviBex.API
{
    public class LanGameAPILan
    {
        /// <summary>
        /// Created once per instance and reused for each call. It has no base address, so HttpLocal
        /// builds the full URL itself.
        /// </summary>
        private System.Net.Http.HttpClient client; //создание клиента
        JsonSerializerSettings serializerSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };
        JsonSerializer jsonSerializer = new JsonSerializer()
        {
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Populate
        };

        public LanGameAPILan()
        {
            this.client = new HttpClient();
        }



        private async Task<LanGameAPIModel> HttpLocal(Rest_Contener rest_Contener)
        {
            LanGameAPIModel output = new LanGameAPIModel();

            // The URL is fixed to the local agent and the method is always GET, whatever the
            // container holds.
            var request = new HttpRequestMessage(HttpMethod.Get, "https://127.0.0.1:2556" + rest_Contener.url);
            request.Headers.Add("Accept", "application/json");
            var response = await client.SendAsync(request);
            // The body is read before the status check so the JSON can be parsed on success.
            string contentResponse = await response.Content.ReadAsStringAsync();


            if (response.StatusCode == HttpStatusCode.OK)
            {
                JContainer answ = Newtonsoft.Json.JsonConvert.DeserializeObject<JContainer>(contentResponse, serializerSettings);
                output.result = true;
                output.result_object = answ;
            }
            else
            {
                output.result = false;
                // On failure the raw body becomes the logged text and the exception message.
                output.error = contentResponse;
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
            var model = await HttpLocal(rest_Contener);
            return model.result_object.ToObject<LocalStatus>(jsonSerializer);
        }
    }
}
