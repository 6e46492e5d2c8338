/*
 * Sends a JSON object to a URL as a UTF-8 application/json POST and returns the response body as a
 * string. Error statuses are traced, but their body is still returned; null comes back when the
 * response has no content or an exception is thrown.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace JalraLia.NET.Common.Utils.HTTP
{
    public static class PostHelper
    {
        public static async Task<string> PostJsonAsync(JObject jsonObject, string url)
        {
            try
            {
                // ToString runs on the thread pool; a null jsonObject throws there and ends in the
                // catch.
                var stringContent = new StringContent(
                    await Task.Run(() =>
                    {
                        return jsonObject.ToString();
                    }),
                    Encoding.UTF8,
                    "application/json"
                );


                using (var httpClient = new HttpClient())
                {
                    var httpResponse = await httpClient.PostAsync(url, stringContent);

                    if (httpResponse.Content != null)
                    {
                        var responseContent = await httpResponse.Content.ReadAsStringAsync();

                        if (!httpResponse.IsSuccessStatusCode)
                        {
                            Tracer.TraceWrite($"PostHelper.Send error", false);
                            Tracer.TraceWrite($"url:      {url}", false);
                            Tracer.TraceWrite($"response: {responseContent}", false);
                        }

                        // Callers cannot tell an error body from a success body by the return
                        // value alone.
                        return responseContent;
                    }
                    else
                    { 
                        Tracer.TraceWrite($"PostHelper.Send error - httpResponse.Content is null :(", false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Network failures and invalid URLs are traced and swallowed here, so callers see
                // only null.
                Tracer.TraceException(ex, "PostJsonAsync");
            }

            return null;
        }
    }
}
