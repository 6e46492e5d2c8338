/*
 * Sends a JSON object to a URL by POST or PUT and returns the response body as text. Both methods
 * serialize the object, wrap it as UTF-8 JSON content, send it through a new HttpClient and report
 * problems through Tracer instead of throwing. A body is returned even for non-success status
 * codes, so the result alone does not show success; null means no body was read or an exception
 * was caught.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace JalraLia.NET.Common.Utils.HTTP
{
    public static class HTTPHelper
    {
        public static async Task< String > PostJsonAsync ( JObject jsonObject , String url )
        {
            try
            {
                // Serialization runs as a thread-pool task, so converting a large object to text
                // does not block the calling thread.
                String jsonStr = await Task.Run ( () => jsonObject.ToString ( ) );
                HttpContent httpContent = new StringContent ( jsonStr , Encoding.UTF8 , "application/json" );
                // A new client is created for this request and disposed as soon as the response
                // body has been read.
                using ( HttpClient httpClient = new HttpClient ( ) )
                {
                    HttpResponseMessage httpResponse = await httpClient.PostAsync ( url , httpContent );
                    if ( httpResponse.Content != null )
                    {
                        String responseFromHost = await httpResponse.Content.ReadAsStringAsync ( );
                        // A failed status is only traced; the error body is still returned to the
                        // caller below.
                        if ( ! httpResponse.IsSuccessStatusCode )
                        {
                            Tracer.TraceWrite ( "HTTPHelper.PostJsonAsync error" );
                            Tracer.TraceWrite ( "url:      " + url );
                            Tracer.TraceWrite ( $"response: {responseFromHost}" );
                        }
                        return responseFromHost;
                    }
                    else
                    {
                        Tracer.TraceWrite ( "HTTPHelper.PostJsonAsync error - httpResponse.Content is null :(" );
                    }
                }
            }
            catch ( Exception ex )
            {
                // Any exception raised while serializing, sending or reading ends up here and is
                // traced, then the method returns null.
                Tracer.TraceWrite ( "HTTPHelper.PostJsonAsync HANDLED Exception" );
                Tracer.TraceWrite ( "url: " + url );
                Tracer.TraceWrite ( $"jsonObject: {jsonObject}" );
                Tracer.TraceException ( ex , "PostJsonAsync" );
            }

            return null;
        }

        /// <summary>
        /// Follows the same flow as PostJsonAsync, differing only in sending with PUT and in its
        /// trace labels.
        /// </summary>
        public static async Task< String > PutJsonAsync ( JObject jsonObject , String url )
        {
            try
            {
                String jsonStr = await Task.Run ( () => jsonObject.ToString ( ) );
                HttpContent httpContent = new StringContent ( jsonStr , Encoding.UTF8 , "application/json" );
                using ( HttpClient httpClient = new HttpClient ( ) )
                {
                    HttpResponseMessage httpResponse = await httpClient.PutAsync ( url , httpContent );
                    // A missing content object is traced and falls through to the final null
                    // return.
                    if ( httpResponse.Content != null )
                    {
                        String responseFromHost = await httpResponse.Content.ReadAsStringAsync ( );
                        if ( ! httpResponse.IsSuccessStatusCode )
                        {
                            Tracer.TraceWrite ( "HTTPHelper.PutJsonAsync error" );
                            Tracer.TraceWrite ( "url:      " + url );
                            Tracer.TraceWrite ( $"response: {responseFromHost}" );
                        }
                        return responseFromHost;
                    }
                    else
                    {
                        Tracer.TraceWrite ( "HTTPHelper.PutJsonAsync error - httpResponse.Content is null :(" );
                    }
                }
            }
            catch ( Exception ex )
            {
                Tracer.TraceWrite ( "HTTPHelper.PutJsonAsync HANDLED Exception" );
                Tracer.TraceWrite ( "url: " + url );
                Tracer.TraceWrite ( $"jsonObject: {jsonObject}" );
                Tracer.TraceException ( ex , "PutJsonAsync" );
            }

            return null;
        }
    }
}
