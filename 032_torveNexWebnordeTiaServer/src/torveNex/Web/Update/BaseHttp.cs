/*
 * Sends JSON requests over HTTP and turns JSON replies into objects of the caller's type. Each
 * Base* method builds a fresh HttpClient from BaseUrl and ClientId and blocks on the async call
 * through Result. A non-success status throws, and the body is then deserialized into T. Failures
 * that arrive wrapped in an AggregateException are rethrown as their inner exception.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace torveNex.Web.Update
{
    /// <summary>
    /// HTTP通讯封装基类
    /// </summary>
    public class BaseHttp
    {
        /// <summary>
        /// Must be an absolute URI before any request is made, because the Uri constructor throws
        /// on the empty default.
        /// </summary>
        public string BaseUrl = "";
        /// <summary>
        /// Static, so every instance sends the same user-agent value.
        /// </summary>
        public static string userAgent = "torveNex Ver 1.0";
        /// <summary>
        /// Sent as the ClientID header on every request, even when empty.
        /// </summary>
        public string ClientId = "";
        /// <summary>
        /// 每次请求的默认超时时间（单位：毫秒）
        /// </summary>
        public static int Timeout { get; } = 8000;

        /// <summary>
        /// Builds a new client for each call, so changes to BaseUrl or ClientId take effect on the
        /// next request.
        /// </summary>
        private HttpClient GenerateHttpClient()
        {
            HttpClient httpClient = new HttpClient
            {
                BaseAddress = new Uri(BaseUrl)
            };
            httpClient.DefaultRequestHeaders.Accept.Clear();
            httpClient.DefaultRequestHeaders.Add("user-agent", userAgent);
            httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            httpClient.DefaultRequestHeaders.Add("ClientID", ClientId);

            // 8000 ms gives each request 8 seconds. A timeout surfaces as a cancellation exception
            // after unwrapping.
            httpClient.Timeout = TimeSpan.FromMilliseconds(Timeout);
            return httpClient;
        }

        public T BaseGet<T>(string url)
        {
            try
            {
                using (var client = GenerateHttpClient())
                using (var response = client.GetAsync(url).Result)
                {
                    // Runs synchronously, so its HttpRequestException is not wrapped and passes
                    // the catch unchanged.
                    response.EnsureSuccessStatusCode();

                    var task = response.Content.ReadAsStringAsync().Result;

                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (AggregateException aggregateException)
            {
                // Blocking on Result wraps transport errors and timeouts. Callers see the
                // underlying exception instead of the wrapper.
                throw aggregateException.InnerException;
            }
        }
        public T BasePut<T>(string url, object obj)
        {
            try
            {
                using (var client = GenerateHttpClient())
                {
                    // The object is serialized to a UTF-8 JSON body, matching the JSON Accept
                    // header.
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");

                    using (var response = client.PutAsync(url, content).Result)
                    {
                        response.EnsureSuccessStatusCode();

                        return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerException;
            }
        }
        public T BasePost<T>(string url, object obj)
        {
            try
            {
                using (var client = GenerateHttpClient())
                {
                    var content = new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");


                    using (var response = client.PostAsync(url, content).Result)
                    {
                        response.EnsureSuccessStatusCode();

                        return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerException;
            }
        }
        /// <summary>
        /// Sends no body, but still expects a JSON reply to deserialize into T.
        /// </summary>
        public T BaseDelete<T>(string url)
        {
            try
            {
                using (var client = GenerateHttpClient())
                using (var response = client.DeleteAsync(url).Result)
                {
                    response.EnsureSuccessStatusCode();

                    return JsonConvert.DeserializeObject<T>(response.Content.ReadAsStringAsync().Result);
                }
            }
            catch (AggregateException aggregateException)
            {
                throw aggregateException.InnerException;
            }
        }
    }
}
