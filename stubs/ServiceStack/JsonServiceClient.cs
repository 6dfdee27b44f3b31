// Stands in for ServiceStack's JSON service client (ServiceStack.Client), which NuGet does not serve
// in a form usable here. It posts each request as JSON over HTTP to
// {BaseUri}json/reply/{RequestTypeName} and reads the typed response from the JSON answer;
// ServiceStack.Text does the JSON. The replacement does not encrypt.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public class JsonServiceClient : IEncryptedClient, IDisposable
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);

        private readonly System.Net.Http.HttpClient _http;

        /// <summary>
        /// The assemblies of the responses read so far: a row declared as a base type is read as
        /// the type its "__type" names when that type is one of theirs.
        /// </summary>
        private static readonly ConcurrentDictionary<System.Reflection.Assembly, bool> _responseAssemblies = new ConcurrentDictionary<System.Reflection.Assembly, bool>();

        static JsonServiceClient()
        {
            JsConfig.AllowRuntimeType = type => _responseAssemblies.ContainsKey(type.Assembly);
        }

        public JsonServiceClient(string baseUri)
        {
            BaseUri = baseUri.EndsWith("/") ? baseUri : baseUri + "/";
            _http = new System.Net.Http.HttpClient { Timeout = RequestTimeout };
        }

        public string BaseUri { get; }

        public TResponse Post<TResponse>(IReturn<TResponse> request)
        {
            using (HttpRequestMessage message = createMessage(request))
            using (HttpResponseMessage response = _http.Send(message))
            {
                return read<TResponse>(response, response.Content.ReadAsStream());
            }
        }

        public async Task<TResponse> PostAsync<TResponse>(IReturn<TResponse> request)
        {
            using (HttpRequestMessage message = createMessage(request))
            using (HttpResponseMessage response = await _http.SendAsync(message).ConfigureAwait(false))
            {
                return read<TResponse>(response, await response.Content.ReadAsStreamAsync().ConfigureAwait(false));
            }
        }

        public void Dispose()
        {
            _http.Dispose();
        }

        private HttpRequestMessage createMessage(object request)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            string json = JsonSerializer.SerializeToString(request, request.GetType());
            return new HttpRequestMessage(HttpMethod.Post, BaseUri + "json/reply/" + request.GetType().Name)
            {
                Content = new StringContent(json, Encoding.UTF8, "application/json")
            };
        }

        /// <summary>
        /// A success status gives the deserialized body (null for an empty body). Any other status
        /// throws a WebServiceException carrying the server's ResponseStatus when the body has one.
        /// </summary>
        private static TResponse read<TResponse>(HttpResponseMessage response, Stream body)
        {
            string text;
            using (StreamReader reader = new StreamReader(body, Encoding.UTF8))
            {
                text = reader.ReadToEnd();
            }

            if (response.IsSuccessStatusCode)
            {
                _responseAssemblies.TryAdd(typeof(TResponse).Assembly, true);
                return string.IsNullOrWhiteSpace(text) ? default : JsonSerializer.DeserializeFromString<TResponse>(text);
            }

            ResponseStatus status = readStatus(text);
            string message = status?.Message;
            if (string.IsNullOrEmpty(message))
            {
                message = $"{(int)response.StatusCode} {response.ReasonPhrase}";
            }
            throw new WebServiceException((int)response.StatusCode, status, message);
        }

        private static ResponseStatus readStatus(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }

            try
            {
                JsonObject answer = JsonObject.Parse(text);
                return answer.ContainsKey(nameof(ResponseStatus)) ? answer.Get<ResponseStatus>(nameof(ResponseStatus)) : null;
            }
            catch (Exception)
            {
                // An error body that is not JSON carries no status; the HTTP status describes it.
                return null;
            }
        }
    }
}
