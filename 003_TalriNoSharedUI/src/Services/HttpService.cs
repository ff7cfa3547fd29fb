/*
 * Wraps one injected HttpClient for API calls and turns failed responses into page navigation. The
 * public and authorized getters return the same client instance; the authorized one first awaits a
 * token refresh, so callers receive the client only after that refresh attempt. CheckResponse maps
 * non-success status codes to routes, and GetAPIBaseAddress reduces the client's BaseAddress to
 * scheme, host and port.
 */
using TalriNo.SharedUI.Authentication;
using Microsoft.AspNetCore.Components;
using Newtonsoft.Json.Linq;
using Blazored.LocalStorage;
using JsonSerializer = System.Text.Json.JsonSerializer;
using System.Text.Json;

namespace TalriNo.SharedUI.Services;

public class HttpService : iHttpService
{
    private HttpClient httpClient;
    private IAuthenticationService authenticationService;
    private NavigationManager navManager;

    public HttpService(
            HttpClient httpClient, 
            IAuthenticationService authenticationService, 
            NavigationManager _navManager)
    {
        this.httpClient = httpClient;
        this.authenticationService = authenticationService;
        this.navManager = _navManager;
    }

    /// <summary>
    /// Returns the shared client with no refresh step.
    /// </summary>
    public async Task<HttpClient> GetPublicHttpClientAsync()
    {
        return httpClient;
    }

    public async Task<HttpClient> GetServerAuthorizedHttpClientAsync()
    {
        // The refresh runs on every call and is awaited before the client is handed back; it is
        // the same HttpClient the public getter returns.
        await authenticationService.TryRefreshToken();

        return httpClient;
    }
    /// <summary>
    /// Returns true only for 2xx responses; every other status returns false, and every status
    /// other than 400 also navigates.
    /// </summary>
    public async Task<bool> CheckResponse(HttpResponseMessage response)
    {
        if (response.IsSuccessStatusCode)
        {            
            return true;
        }
        else
        {
            switch (response.StatusCode)
            {
                case System.Net.HttpStatusCode.BadRequest: // HTTP 400 Bad Request
                    // Handle BadRequest              
                    return false;                    

                case System.Net.HttpStatusCode.Unauthorized: // HTTP 401 UnAuthorize
                    // A 401 with an empty body goes to the login page with a full reload; a 401
                    // whose body has text goes to the unauthorized page inside the app.
                    string error = await response.Content.ReadAsStringAsync();
                    if (string.IsNullOrEmpty(error))
                    {
                        navManager.NavigateTo("login", true);
                    }
                    else
                    {
                        navManager.NavigateTo("unauthorized", forceLoad: false, replace: false);
                    }                    
                    return false;

                // 404 and any other non-success code navigate, then fall through to the shared
                // false return below.
                case System.Net.HttpStatusCode.NotFound: // HTTP 404 Not Found
                    // Handle NotFound
                    navManager.NavigateTo("404", forceLoad: false, replace: false);                    
                    break;

                default: // Handle other status codes as needed                    
                    navManager.NavigateTo("500", forceLoad: false, replace: false);
                    break;
            }

            return false;
        }
    }

    public string GetAPIBaseAddress()
    {
        if (httpClient.BaseAddress == null)
        {
            return "";
        }

        Uri baseUri = httpClient.BaseAddress;

        string baseAddress = "";
        

        if (baseUri.IsDefaultPort)
        {
            baseAddress = $"{baseUri.Scheme}://{baseUri.Host}";
        }
        else
        {
            baseAddress = $"{baseUri.Scheme}://{baseUri.Host}:{baseUri.Port}";
        }

        return baseAddress;
    }
}
