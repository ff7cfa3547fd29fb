/*
 * Keeps the Blazor authentication state in step with a JWT held in browser local storage under the
 * key "token", with a refresh token under "refreshToken". GetAuthenticationStateAsync rebuilds the
 * user from the stored token each time it is asked. UpdateAuthenticationState is the entry point
 * for login and logout: it writes or removes both keys, sets or clears the bearer header on the
 * injected HttpClient, and raises the state-changed notification. Claims come from JwtParser on
 * both paths, so the identity seen right after login matches the one rebuilt on a later page load.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components.Authorization;
using System.Net.Http.Headers;
using System.Security.Claims;

namespace TalriNo.SharedUI.Authentication
{
    public class CustomAuthenticationStateProvider : AuthenticationStateProvider
    {
        private ILocalStorageService localStorage;
        private HttpClient httpClient;

        // Anonymous identity with no claims
        private ClaimsPrincipal anonymous = new ClaimsPrincipal(new ClaimsIdentity());

        public CustomAuthenticationStateProvider(ILocalStorageService localStorageService, HttpClient httpClient)
        {
            this.localStorage = localStorageService;
            this.httpClient = httpClient;
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            try
            {
                string jwt = await getToken();

                if (string.IsNullOrWhiteSpace(jwt))
                {       
                    return await Task.FromResult(new AuthenticationState(anonymous));
                }

                // Setting the header here means that, after a reload, API calls made through this
                // shared HttpClient carry the stored token without a fresh login.
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", jwt);

                return new AuthenticationState(new ClaimsPrincipal(
                    new ClaimsIdentity(JwtParser.ParseClaimsFromJwt(jwt), "jwtAuthType")));
            }
            catch
            {
                // Any failure falls back to the anonymous user, for example when storage is
                // unavailable or when JwtParser cannot split and decode a token that has no
                // payload segment.
                return await Task.FromResult(new AuthenticationState(anonymous));
            }
        }        

        public async Task UpdateAuthenticationState(string token, string refreshToken)
        {
            if (!string.IsNullOrWhiteSpace(token))
            {
                await setTokenAsync(token);
                await setRefreshTokenAsync(refreshToken);
                this.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("bearer", token);
                this.NotifyUserAuthentication(token);
            }
            else
            {
                // These key names must match the ones used by the getters and setters below;
                // otherwise logout would leave a token behind that GetAuthenticationStateAsync
                // still picks up.
                await this.localStorage.RemoveItemAsync("token");
                await this.localStorage.RemoveItemAsync("refreshToken");
                this.httpClient.DefaultRequestHeaders.Authorization = null;
                this.NotifyUserLogout();
            }            
        }

        public void NotifyUserAuthentication(string token)
        {
            Task<AuthenticationState> authState = Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(JwtParser.ParseClaimsFromJwt(token), "jwtAuthType"))));
            this.NotifyAuthenticationStateChanged(authState);
        }

        public void NotifyUserLogout()
        {
            Task<AuthenticationState> authState = Task.FromResult(new AuthenticationState(anonymous));
            this.NotifyAuthenticationStateChanged(authState);
        }

        public async Task<string> getToken()
        {
            return await this.localStorage.GetItemAsStringAsync("token");
        }

        public async Task setTokenAsync(string token)
        {
            await this.localStorage.SetItemAsStringAsync("token", token);
        }

        public async Task<string> getRefreshToken()
        {
            return await this.localStorage.GetItemAsStringAsync("refreshToken");
        }

        public async Task setRefreshTokenAsync(string refreshToken)
        {
            await this.localStorage.SetItemAsStringAsync("refreshToken", refreshToken);
        }

    }
}
