/*
 * Wraps the authorization service's REST API for the designer: roles, resources, the links between
 * them, per-role custom name/value data, and the signed-in user's identity and resources. Each
 * method builds a URL from the client's AuthorizationServiceUrl and logs it at Information level.
 * It then sends one blocking request through the HttpClient held by the injected PellalixClient.
 * Request bodies are serialized and responses deserialized with Newtonsoft.Json. Any non-success
 * status goes to Common.HandleNonSuccessfulResponse; if that returns, reading methods give null or
 * false and writing methods just return.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using LannoRio.Pellalix.Engine.General;
using Pellalix.Designer.Providers.AuthorizationService.Models;
using Pellalix.Common.Logging;
using Pellalix.Designer.Providers.PellalixService;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Pellalix.Designer.Providers.AuthorizationService
{
    public class AuthorizationServiceProvider
    {
        private ILogger<AuthorizationServiceProvider> log;
        /// <summary>
        /// Supplies both the service base URL and the HttpClient; this class only borrows it and
        /// never disposes it.
        /// </summary>
        private PellalixClient pellalixClient;


        public AuthorizationServiceProvider(PellalixClient pellalixClient)
        {
            this.pellalixClient = pellalixClient;
            // The logger comes from the shared static factory, so callers supply only the client.
            this.log = Logging.LoggerFactory.CreateLogger<AuthorizationServiceProvider>();
        }

        /// <summary>
        /// Creates a resource named newId by POSTing a JSON object with a single description field,
        /// for example {"description":"Monthly sales"}. A null description is still sent as an
        /// explicit null, because Newtonsoft includes nulls by default.
        /// </summary>
        public void AddResource(string newId, string description)
        {
            dynamic values = new ExpandoObject();
            values.description = description;

            string jsonContent = JsonConvert.SerializeObject(values);

            // UrlEncode turns spaces into '+', which a path segment would read as a literal plus,
            // so each '+' is replaced by %20. A real '+' in the id was already encoded as %2B and
            // is left alone. Example: "Sales Report" becomes "Sales+Report", then
            // "Sales%20Report".
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/resources/{WebUtility.UrlEncode(newId).Replace("+", "%20")}";

            // The check avoids building the concatenated message when Information logging is off.
            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage postMessage = new HttpRequestMessage(HttpMethod.Post, url)) // added path
            {
                postMessage.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                // Send blocks the calling thread. ResponseHeadersRead makes it return as soon as
                // the headers arrive, and the using block disposes the response afterwards.
                using (var response = pellalixClient.HttpClient.Send(postMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        // This method returns nothing, so the caller learns of a failure only
                        // through whatever the handler does.
                        Common.HandleNonSuccessfulResponse(response);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Sends DELETE for the resource, encoding the id the same way AddResource does so both
        /// calls address the same path.
        /// </summary>
        public void DeleteResource(string resourceId)
        {
            //http://localhost/pellalix-api/api/resources/myresource
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/resources/{WebUtility.UrlEncode(resourceId).Replace("+", "%20")}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage deleteMessage = new HttpRequestMessage(HttpMethod.Delete, url)) // added path
            {
                using (var response = pellalixClient.HttpClient.Send(deleteMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Grants a role access to a resource by POSTing to the role's resources path; both ids are
        /// encoded with the same space-to-%20 rule.
        /// </summary>
        public void AddRoleResource(string resourceId, string roleId)
        {
            // http://localhost/pellalix-api/api/roles/Everyone/resources/anothertestresource
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/roles/{WebUtility.UrlEncode(roleId).Replace("+", "%20")}/resources/{WebUtility.UrlEncode(resourceId).Replace("+", "%20")}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage postMessage = new HttpRequestMessage(HttpMethod.Post, url)) // added path
            {
                // An empty content object is attached so the POST still carries an
                // application/json Content-Type header without a payload.
                postMessage.Content = new StringContent(string.Empty, Encoding.UTF8, "application/json");
                using (var response = pellalixClient.HttpClient.Send(postMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Removes the link made by AddRoleResource, using the identical URL with DELETE instead of
        /// POST.
        /// </summary>
        public void DeleteRoleResource(string resourceId, string roleId)
        {
            //http://localhost/pellalix-api/api/roles/Everyone/resources/SEEDWITHROLESRESOURCE
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/roles/{WebUtility.UrlEncode(roleId).Replace("+", "%20")}/resources/{WebUtility.UrlEncode(resourceId).Replace("+", "%20")}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage deleteMessage = new HttpRequestMessage(HttpMethod.Delete, url)) // added path
            {
                using (var response = pellalixClient.HttpClient.Send(deleteMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Returns every role except those whose RoleType is exactly "Cube"; the comparison is
        /// ordinal and case-sensitive, so "cube" would be kept.
        /// </summary>
        public IEnumerable<Role> GetRoles()
        {
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/roles";
            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        // The body has to be read here, inside the response's using block, because
                        // with ResponseHeadersRead the content stream is only readable until the
                        // response is disposed.
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                            // Where is lazy, but it runs over the already deserialized collection,
                            // so enumerating the result later does not touch the disposed
                            // response.
                            var roles = JsonConvert.DeserializeObject<IEnumerable<Role>>(streamReader.ReadToEnd());
                            
                            // we don't want the cube roles
                            return roles.Where(x=>x.RoleType != "Cube");
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        // Null means the request failed; callers must check for it before
                        // enumerating.
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the roles linked to one resource, without the Cube filter. resourceId is placed
        /// into the path unencoded, so it must already be a valid path segment.
        /// </summary>
        public IEnumerable<Role> GetRoles(string resourceId)
        {
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/resources/{resourceId}/roles";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                            return JsonConvert.DeserializeObject<IEnumerable<Role>>(streamReader.ReadToEnd());
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the resources granted to a role; roleId goes into the path unencoded, so the same
        /// path-segment precondition applies.
        /// </summary>
        public IEnumerable<Models.Resource> GetResources(string roleId)
        {
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/roles/{roleId}/resources";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                            return JsonConvert.DeserializeObject<IEnumerable<Models.Resource>>(streamReader.ReadToEnd());
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Reads a role's custom name/value entries; null signals a failed request.
        /// </summary>
        public IEnumerable<NameValuePair> GetCustomData(string roleId)
        {
            // http://localhost/api/rolecustomdata/bd8b222a-d72c-43b8-85c5-23312462b249?code=CODE
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/rolecustomdata/{roleId}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                            return JsonConvert.DeserializeObject<IEnumerable<NameValuePair>>(streamReader.ReadToEnd());
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Posts the whole collection as one JSON array, with every NameValuePair property
        /// (including OriginalValue and RoleId) written for each entry, while roleId in the URL
        /// selects the role.
        /// </summary>
        public void SaveCustomData(IEnumerable<NameValuePair> customData, string roleId)
        {
            //POST http://localhost/api/rolecustomdata/bd8b222a-d72c-43b8-85c5-23312462b249?code=CODE
            string jsonContent = JsonConvert.SerializeObject(customData);

            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/rolecustomdata/{roleId}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage postMessage = new HttpRequestMessage(HttpMethod.Post, url))
            {
                postMessage.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
                using (var response = pellalixClient.HttpClient.Send(postMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Deletes one named entry of one role; name and roleId both go into the path unencoded.
        /// </summary>
        public void DeleteCustomData(string name, string roleId)
        {
            // http://localhost/pellalix-api/api/rolecustomdata/Everyone/names/test2
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/rolecustomdata/{roleId}/names/{name}";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage deleteMessage = new HttpRequestMessage(HttpMethod.Delete, url)) // added path
            {
                using (var response = pellalixClient.HttpClient.Send(deleteMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Common.HandleNonSuccessfulResponse(response);
                    }

                    return;
                }
            }
        }

        /// <summary>
        /// Deletes the same named entry from each listed role, one DELETE per role, in sequence
        /// order. An empty sequence sends nothing. A failed request goes to the handler and, if the
        /// handler returns, the loop moves on, so earlier deletions stay in place.
        /// </summary>
        public void DeleteCustomDatas(string name, IEnumerable<string> roleIds)
        {
            foreach (string roleId in roleIds)
            {
                //http://localhost/pellalix-api/api/rolecustomdata/Everyone/names/test 
                string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/rolecustomdata/{roleId}/names/{name}";

                if (log.IsEnabled(LogLevel.Information))
                {
                    log.LogInformation("Auth url is " + url);
                }

                using (HttpRequestMessage deleteMessage = new HttpRequestMessage(HttpMethod.Delete, url)) // added path
                {
                    using (var response = pellalixClient.HttpClient.Send(deleteMessage, HttpCompletionOption.ResponseHeadersRead))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            Common.HandleNonSuccessfulResponse(response);
                        }

                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Copies three entries of the signed-in user's info into the ref arguments:
        /// userPrincipalName to userId, userIdDisplayName to userIdDisplayName and displayName to
        /// userDisplayName. An absent entry leaves its argument unchanged, so callers should pass
        /// defaults in. Returns true on any successful response, even if none of the three names is
        /// present.
        /// </summary>
        public bool GetLoggedOnUser(ref string userId, ref string userIdDisplayName, ref string userDisplayName)
        {
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/userinfo/me";
            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                                var userInfos = JsonConvert.DeserializeObject<IEnumerable<UserInfo>>(streamReader.ReadToEnd());

                                // Names are matched case-sensitively, and SingleOrDefault throws
                                // InvalidOperationException if a name appears twice. Example:
                                // [{Name:"displayName",Value:"Example"}] sets only
                                // userDisplayName.
                                var u = userInfos.SingleOrDefault(x => x.Name != null && x.Name.Equals("userPrincipalName"));
                                if (u != null)
                                {
                                    userId = u.Value;
                                }

                                var u1 = userInfos.SingleOrDefault(x => x.Name != null && x.Name.Equals("userIdDisplayName"));
                                if (u1 != null)
                                {
                                    userIdDisplayName = u1.Value;
                                }

                                var u2 = userInfos.SingleOrDefault(x => x.Name != null && x.Name.Equals("displayName"));
                                if (u2 != null)
                                {
                                    userDisplayName = u2.Value;
                                }

                                return true;
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the signed-in user's resources as plain strings, or null when the request fails.
        /// </summary>
        public IEnumerable<string> GetResourcesForLoggedOnUser()
        {
            string url = $"{this.pellalixClient.AuthorizationServiceUrl}/api/resources/me";

            if (log.IsEnabled(LogLevel.Information))
            {
                log.LogInformation("Auth url is " + url);
            }

            using (HttpRequestMessage getMessage = new HttpRequestMessage(HttpMethod.Get, url))
            {
                using (var response = pellalixClient.HttpClient.Send(getMessage, HttpCompletionOption.ResponseHeadersRead))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        using (var streamReader = new StreamReader(response.Content.ReadAsStream()))
                        {
                            return JsonConvert.DeserializeObject<IEnumerable<string>>(streamReader.ReadToEnd());
                        }
                    }
                    else
                    {
                        Common.HandleNonSuccessfulResponse(response);

                        return null;
                    }
                }
            }
        }
    }
}
