using Pellalix.Designer.Providers.PellalixService;
using System.Collections.Generic;
using System.Net.Http;

namespace Pellalix.Designer.Providers.FileService
{
    /// <summary>
    /// The Pellalix server's file service, reached through the server's PellalixClient.
    /// </summary>
    public class FileServiceProvider
    {
        private PellalixClient pellalixClient;

        public FileServiceProvider(PellalixClient pellalixClient)
        {
            this.pellalixClient = pellalixClient;
        }

        /// <summary>
        /// The tags used on the stored files, e.g. to pick the images of an image slider.
        /// </summary>
        public IEnumerable<string> GetTags()
        {
            return this.pellalixClient.Send<List<string>>(HttpMethod.Get, "files/tags", null);
        }
    }
}
