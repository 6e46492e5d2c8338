using System;
using System.Threading.Tasks;
using JalraLia.NET.Common.Utils.HTTP;
using Newtonsoft.Json.Linq;
using Xunit;

namespace UnitTests
{
    public class HttpHelperTests
    {
        /// <summary>
        /// All three senders share the (JObject, url) to reply shape, and any unlisted name falls
        /// through to PostHelper.
        /// </summary>
        private static Func<JObject, string, Task<string>> Sender(string name)
        {
            switch (name)
            {
                case "HTTPHelper.Post": return HTTPHelper.PostJsonAsync;
                case "HTTPHelper.Put": return HTTPHelper.PutJsonAsync;
                default: return PostHelper.PostJsonAsync;
            }
        }

        /// <summary>
        /// The 500 and 404 rows expect the reply body back, not null, so a failure status is not
        /// treated as an error.
        /// </summary>
        [Theory]
        [InlineData("HTTPHelper.Post", "POST", 200)]
        [InlineData("HTTPHelper.Put", "PUT", 200)]
        [InlineData("PostHelper.Post", "POST", 200)]
        [InlineData("HTTPHelper.Post", "POST", 500)] // a failure status still gives the body
        [InlineData("PostHelper.Post", "POST", 404)]
        public async Task SendsJsonAndReturnsTheReply(string sender, string method, int status)
        {
            using (var server = new LoopbackServer())
            {
                // The listener starts waiting before the request is sent and is awaited only
                // afterwards.
                var answer = server.AnswerOnce(status, "{\"ok\":1}");
                string reply = await Sender(sender)(new JObject { ["name"] = "test", ["count"] = 2 }, server.Url);
                var received = await answer;

                Assert.Equal("{\"ok\":1}", reply);
                Assert.Equal(method, received.Method);
                // StartsWith allows a charset parameter after the media type.
                Assert.StartsWith("application/json", received.ContentType);
                var json = JObject.Parse(received.Body);
                Assert.Equal("test", (string)json["name"]);
                Assert.Equal(2, (int)json["count"]);
            }
        }

        [Theory]
        [InlineData("HTTPHelper.Post")]
        [InlineData("HTTPHelper.Put")]
        [InlineData("PostHelper.Post")]
        public async Task NullWhenTheServerIsDown(string sender)
        {
            // Nothing listens on ClosedUrl, and every sender is expected to return null rather
            // than throw.
            Assert.Null(await Sender(sender)(new JObject { ["a"] = 1 }, LoopbackServer.ClosedUrl()));
        }
    }
}
