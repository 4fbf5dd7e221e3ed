using System.IO;
using System.Net.Http;

namespace Pellalix.Designer.Providers
{
    /// <summary>
    /// Helpers shared by the designer's REST providers.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Turns a failed reply into an HttpRequestException that carries the status code and the
        /// reply body, so the caller's error dialog shows what the service said.
        /// </summary>
        public static void HandleNonSuccessfulResponse(HttpResponseMessage response)
        {
            string body;
            using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
            {
                body = streamReader.ReadToEnd();
            }
            throw new HttpRequestException($"{response.RequestMessage?.RequestUri} returned {(int)response.StatusCode} {response.ReasonPhrase}. {body}", null, response.StatusCode);
        }
    }
}
