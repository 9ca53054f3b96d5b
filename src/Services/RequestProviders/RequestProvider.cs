/*
 * Sends JSON requests to the backend over one shared HttpClient and turns the replies into typed
 * models with Newtonsoft.Json. Each verb method first rebuilds the default headers through
 * CreateHttpClient and serializes the body with the shared settings. For GET, POST and PUT, a 401
 * reply to anything but a token request triggers RefreshToken, and the same request is then sent
 * once more. RefreshToken itself goes through PostAsync against the token endpoint, saves the new
 * token to SecureStorage and puts it on the client's headers, so the retry carries it.
 * Every failure is caught, so callers get default(TResult), usually null, or false from
 * DeleteAsync, rather than an exception.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using SustainableRestaurants.Models.RemoteModels;
using SustainableRestaurants.Utils;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace SustainableRestaurants.Services.RequestProviders
{
    public class RequestProvider : IRequestProvider
    {
        /// <summary>
        /// Reused by every call, RefreshToken included, so its DefaultRequestHeaders hold whatever
        /// the latest CreateHttpClient and AddHeaderParameter calls set.
        /// </summary>
        private HttpClient client;
        readonly JsonSerializerSettings _serializerSettings;

        public RequestProvider()
        {
            client = new HttpClient();

            // Used both to write bodies and to read replies: camelCase property names, dates in
            // UTC, null properties left out, and $-prefixed metadata not given any special
            // meaning.
            _serializerSettings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateTimeZoneHandling = DateTimeZoneHandling.Utc,
                NullValueHandling = NullValueHandling.Ignore,
                MetadataPropertyHandling = MetadataPropertyHandling.Ignore
            };

            // Enums travel as their names, so an enum value Prod becomes "Prod" instead of a
            // number.
            _serializerSettings.Converters.Add(new StringEnumConverter());
        }

        public async Task<TResult> GetAsync<TResult>(string uri, string token = "")
        {
            // Stays default, which is null for the reference-type models, when anything in the try
            // block throws, including a reply body that does not fit TResult.
            TResult result = default;
            try
            {
                CreateHttpClient(token);

                var response = await client.GetAsync(uri);

                // Only 401 leads to a token renewal and a single retry; a second 401 is not
                // retried. Any other status, whether success or error, goes straight to
                // deserialization.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await RefreshToken();
                    response = await client.GetAsync(uri);
                }

                var serialized = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<TResult> PostAsync<TResult, TInput>(string uri, TInput data, string token = "", string header = "")
        {
            TResult result = default;
            try
            {
                // Must run first, because it clears the headers left by the previous call before
                // this call's token and optional header are added.
                CreateHttpClient(token);

                if (!string.IsNullOrEmpty(header))
                {
                    AddHeaderParameter(client, header);
                }


                // The same content object is sent again by the retry below.
                var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings));

                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await client.PostAsync(uri, content);

                // A token request is not renewed: the renewal is a token request itself, so a 401
                // to it would renew again without end.
                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized && !(data is GetAccessTokenModel))
                {
                    await RefreshToken();
                    response = await client.PostAsync(uri, content);
                }

                var serialized = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<TResult> PutAsync<TResult, TInput>(string uri, TInput data, string token = "", string header = "")
        {
            TResult result = default;
            try
            {
                CreateHttpClient(token);

                if (!string.IsNullOrEmpty(header))
                {
                    AddHeaderParameter(client, header);
                }

                var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings));

                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                var response = await client.PutAsync(uri, content);

                if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    await RefreshToken();
                    response = await client.PutAsync(uri, content);
                }

                var serialized = await response.Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
            }
            catch (Exception)
            {

            }

            return result;
        }

        public async Task<bool> DeleteAsync(string uri, string token = "")
        {
            try
            {
                CreateHttpClient(token);

                var response = await client.DeleteAsync(uri);

                // Only 204 No Content counts as success. A 200 with a body, a 401 or any error
                // returns false, and no token renewal is tried here.
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void CreateHttpClient(string token)
        {
            // Clearing first stops a token from one call being sent with the next. An empty token
            // leaves the request without Authorization, as the token request needs.
            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            if (!string.IsNullOrEmpty(token))
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }

        private void AddHeaderParameter(HttpClient httpClient, string parameter)
        {
            if (httpClient == null)
                return;

            if (string.IsNullOrEmpty(parameter))
                return;

            // The caller supplies the header name, and the value is a fresh GUID each time, so two
            // calls never send the same value.
            httpClient.DefaultRequestHeaders.Add(parameter, Guid.NewGuid().ToString());
        }

        public async Task<TResult> PatchAsync<TResult, TInput>(string uri, TInput data, string token = "", string header = "", bool needNullValue = false)
        {
            TResult result = default;

            // This changes the shared settings, so null properties are written as JSON null until
            // the reset below; without needNullValue they are omitted.
            if (needNullValue)
            {
                _serializerSettings.NullValueHandling = NullValueHandling.Include;
            }
            
            try
            {
                CreateHttpClient(token);

                if (!string.IsNullOrEmpty(header))
                {
                    AddHeaderParameter(client, header);
                }
                

                var content = new StringContent(JsonConvert.SerializeObject(data, _serializerSettings));

                content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                // HttpClient in .NET Standard 2.0 has no PatchAsync, so the request is built by
                // hand. Unlike the other verbs, a 401 reply here is neither renewed nor retried.
                var request = new HttpRequestMessage(new HttpMethod("PATCH"), uri) { Content = content };

                var serialized = await (await client.SendAsync(request)).Content.ReadAsStringAsync();
                result = JsonConvert.DeserializeObject<TResult>(serialized, _serializerSettings);
            }
            catch (Exception)
            {
                _serializerSettings.NullValueHandling = NullValueHandling.Ignore;
            }

            // Runs after both the success and the failure path, restoring the default of omitting
            // nulls for later calls.
            _serializerSettings.NullValueHandling = NullValueHandling.Ignore;

            return result;
        }


        /// <summary>
        /// Refresh the oauth token
        /// </summary>
        /// <returns></returns>
        private async Task RefreshToken()
        {
            // Uses the password grant with the fixed client credentials and device account, and
            // sends no bearer token.
            var model = new GetAccessTokenModel
            {
                GrantType = GlobalConstants.GRANT_TYPE_PASSWORD,
                ClientId = GlobalConstants.CLIENT_ID,
                ClientSecret = GlobalConstants.CLIENT_SECRET,
                Username = "<DEVICE_USERNAME>",
                Password = "<DEVICE_PASSWORD>",
            };
            var builder = new UriBuilder(GlobalSetting.Instance.TokenEndpoint);
            var uri = builder.ToString();

            var result = await this.PostAsync<UserAccessTokenModel, GetAccessTokenModel>(uri, model);

            // A failed or empty reply leaves the stored token unchanged.
            if (result != null && !string.IsNullOrEmpty(result.AccessToken))
            {
                // The token request cleared the headers; the retry that follows needs the new token.
                CreateHttpClient(result.AccessToken);
                try
                {
                    // Replaces the token that later callers read from secure storage. Storage
                    // errors are swallowed, so a renewal can succeed without being saved.
                    SecureStorage.Remove(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY);
                    await SecureStorage.SetAsync(GlobalConstants.SECURE_STORAGE_ACCESS_TOKEN_KEY, result.AccessToken);
                    // A successful renewal also sets the showTutorial preference to false.
                    Preferences.Set(GlobalConstants.TUTORIAL_PREFERENCES, false);
                    

                }
                catch (Exception)
                {
                }
               
            }
        }
    }
}
