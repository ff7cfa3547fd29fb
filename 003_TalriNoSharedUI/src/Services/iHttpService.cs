/*
 * Declares how callers get public or server-authorized HttpClient instances and evaluate
 * responses.
 */
using System.Net.Http;
using System.Threading.Tasks;

namespace TalriNo.SharedUI.Services;

public interface iHttpService
{
    Task<HttpClient> GetPublicHttpClientAsync();
    Task<HttpClient> GetServerAuthorizedHttpClientAsync();
    Task<bool> CheckResponse(HttpResponseMessage response);
    string GetAPIBaseAddress();

}
