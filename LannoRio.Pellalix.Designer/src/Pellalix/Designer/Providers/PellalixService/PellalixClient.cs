using LannoRio.Pellalix.Engine.ElementDependencies;
using LannoRio.Pellalix.Engine.General;
using Newtonsoft.Json;
using System.IO;
using System.Net.Http;
using System.Text;

namespace Pellalix.Designer.Providers.PellalixService
{
    /// <summary>
    /// Client of one Pellalix server, addressed by the URL the designer connects to. Its REST API is
    /// under {url}/rp/pellalix/api. The server facts (customer, production URL, authorization service)
    /// are read once, on first use, from designer/info. Calls block like those of the
    /// AuthorizationServiceProvider, and failures go to Common.HandleNonSuccessfulResponse.
    /// </summary>
    public class PellalixClient
    {
        private readonly string apiUrl;
        private ServerInfo serverInfo;

        public PellalixClient(string url)
        {
            this.apiUrl = url.TrimEnd('/') + "/rp/pellalix/api";
            // The designer signs on with the Windows account it runs under.
            this.HttpClient = new HttpClient(new HttpClientHandler() { UseDefaultCredentials = true });
        }

        public HttpClient HttpClient { get; private set; }

        /// <summary>
        /// Null when the server does not name its customer.
        /// </summary>
        public string CustomerID
        {
            get { return Info.CustomerID; }
        }

        /// <summary>
        /// The production server that belongs to this (development) server.
        /// </summary>
        public string ProdUrl
        {
            get { return Info.ProdUrl; }
        }

        public bool IsDevSite
        {
            get { return Info.IsDevSite; }
        }

        public string AuthorizationServiceUrl
        {
            get { return Info.AuthorizationServiceUrl; }
        }

        /// <summary>
        /// The connection string of the server's framework database, through which the designer
        /// reaches that framework directly, as it does its own (e.g. to compare the two); null when
        /// the server gives none.
        /// </summary>
        public string FrameworkConnectionString
        {
            get { return Info.FrameworkConnectionString; }
        }

        /// <summary>
        /// The server-side counterpart of ElementDependencies.GetNode; the returned tree gets its
        /// Parent links back, which are not sent.
        /// </summary>
        public PellalixElementNode GetNode(GetNodeParameters parameters)
        {
            var node = Send<PellalixElementNode>(HttpMethod.Post, "designer/elementnode", parameters);
            if (node != null)
            {
                PellalixElementNode.SetParents(node, null);
            }
            return node;
        }

        private ServerInfo Info
        {
            get
            {
                if (serverInfo == null)
                {
                    serverInfo = Send<ServerInfo>(HttpMethod.Get, "designer/info", null);
                }
                return serverInfo;
            }
        }

        /// <summary>
        /// Sends content (as JSON, when not null) to a path below the API and reads the JSON reply as
        /// T; a failed reply goes to Common.HandleNonSuccessfulResponse.
        /// </summary>
        internal T Send<T>(HttpMethod method, string path, object content)
        {
            using (HttpRequestMessage message = new HttpRequestMessage(method, $"{this.apiUrl}/{path}"))
            {
                if (content != null)
                {
                    message.Content = new StringContent(JsonConvert.SerializeObject(content), Encoding.UTF8, "application/json");
                }
                using (var response = HttpClient.Send(message, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }
                    using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                    {
                        return JsonConvert.DeserializeObject<T>(streamReader.ReadToEnd());
                    }
                }
            }
        }

        private class ServerInfo
        {
            public string CustomerID { get; set; }
            public string ProdUrl { get; set; }
            public bool IsDevSite { get; set; }
            public string AuthorizationServiceUrl { get; set; }
            public string FrameworkConnectionString { get; set; }
        }
    }
}
