/*
 * Declares generic asynchronous HTTP calls whose results are typed by the caller; every call takes
 * an optional token, and body-carrying calls also take optional header text.
 */
using System.Threading.Tasks;

namespace SustainableRestaurants.Services.RequestProviders
{
    public interface IRequestProvider
    {
        Task<TResult> GetAsync<TResult>(string uri, string token = "");
        Task<TResult> PostAsync<TResult, TInput>(string uri, TInput data, string token = "", string header = "");
        Task<TResult> PutAsync<TResult, TInput>(string uri, TInput data,  string token = "", string header = "");
        /// <summary>
        /// Delete returns only a success flag rather than a typed result.
        /// </summary>
        Task<bool> DeleteAsync(string uri, string token = "");
        Task<TResult> PatchAsync<TResult, TInput>(string uri, TInput data, string token = "", string header = "", bool needNullValue = false);
    }
}
