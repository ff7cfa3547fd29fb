using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http.Json;
using System.Text.Json;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.DTOs.ServiceResponses;
using TalriNo.SharedUI.Services;

namespace TalriNo.SharedUI.Authentication
{
    /// <summary>
    /// Account calls against the server's /api/Account routes. The token pair a call returns is
    /// kept through CustomAuthenticationStateProvider. iHttpService is taken from the scope when
    /// first needed, because HttpService itself depends on this service.
    /// </summary>
    public class AuthenticationService : IAuthenticationService
    {
        private IServiceProvider serviceProvider;
        private CustomAuthenticationStateProvider authStateProvider;

        // Parallel calls share one refresh, so a rotated refresh token is not sent twice.
        private SemaphoreSlim refreshLock = new SemaphoreSlim(1, 1);

        public AuthenticationService(IServiceProvider serviceProvider, AuthenticationStateProvider authenticationStateProvider)
        {
            this.serviceProvider = serviceProvider;
            this.authStateProvider = (CustomAuthenticationStateProvider)authenticationStateProvider;
        }

        private iHttpService httpService => serviceProvider.GetRequiredService<iHttpService>();

        public async Task<GeneralResponse> CreateAccount(CreateAccountDto createAccountDto)
        {
            return await PostPublic("/api/Account/Register", createAccountDto, message => new GeneralResponse(false, message));
        }

        public async Task<LoginResponse> LoginAccount(LoginAccountDto loginAccountDto)
        {
            var result = await PostPublic("/api/Account/Login", loginAccountDto, message => new LoginResponse(false, message));
            await KeepTokens(result);
            return result;
        }

        public async Task Logout()
        {
            await authStateProvider.UpdateAuthenticationState(null!, null!);
        }

        /// <summary>
        /// Renews the token pair when the stored token expires within a minute, and returns the
        /// token to use. It goes through the public client, as it runs before every authorized call.
        /// When the renewal fails and the token has already expired, the user is logged out.
        /// </summary>
        public async Task<string> TryRefreshToken()
        {
            await refreshLock.WaitAsync();
            try
            {
                string token = await authStateProvider.getToken();
                if (string.IsNullOrWhiteSpace(token))
                {
                    return "";
                }

                string? exp = JwtParser.ParseClaimsFromJwt(token).FirstOrDefault(c => c.Type == "exp")?.Value;
                if (!long.TryParse(exp, out long expSeconds))
                {
                    return token;
                }
                DateTimeOffset expires = DateTimeOffset.FromUnixTimeSeconds(expSeconds);
                if (expires > DateTimeOffset.UtcNow.AddMinutes(1))
                {
                    return token;
                }

                var refreshTokenDto = new RefreshTokenDto { Token = token, RefreshToken = await authStateProvider.getRefreshToken() };
                var result = await PostPublic("/api/Account/RefreshToken", refreshTokenDto, message => new LoginResponse(false, message));
                if (await KeepTokens(result))
                {
                    return result.Token;
                }

                if (expires <= DateTimeOffset.UtcNow)
                {
                    await Logout();
                    return "";
                }
                return token;
            }
            finally
            {
                refreshLock.Release();
            }
        }

        public async Task<GeneralResponse> ForgotPassword(ForgotPasswordDto forgotPasswordDto)
        {
            return await PostPublic("/api/Account/ForgotPassword", forgotPasswordDto, message => new GeneralResponse(false, message));
        }

        public async Task<GeneralResponse> ResetPassword(ResetPasswordDto resetPasswordDto)
        {
            return await PostPublic("/api/Account/ResetPassword", resetPasswordDto, message => new GeneralResponse(false, message));
        }

        public async Task<GeneralResponse> ConfirmationEmail(ConfirmationEmailDto confirmationEmailDto)
        {
            return await PostPublic("/api/Account/ConfirmationEmail", confirmationEmailDto, message => new GeneralResponse(false, message));
        }

        public async Task<GeneralResponse> ResendConfirmationEmail(ResendConfirmationEmailDto resendConfirmationEmailDto)
        {
            return await PostPublic("/api/Account/ResendConfirmationEmail", resendConfirmationEmailDto, message => new GeneralResponse(false, message));
        }

        public async Task<string> GetActualToken()
        {
            return await authStateProvider.getToken();
        }

        /// <summary>
        /// The answer carries a new token, as the nickname is one of its claims.
        /// </summary>
        public async Task<LoginResponse> SettingsUpdate(SettingsUpdateDto settingsUpdateDto)
        {
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            var result = await ReadResult(await client.PutAsJsonAsync("/api/Account/SettingsUpdate", settingsUpdateDto), true, message => new LoginResponse(false, message));
            await KeepTokens(result);
            return result;
        }

        public async Task<GeneralResponse> PasswordUpdate(PasswordUpdateDto passwordUpdateDto)
        {
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            return await ReadResult(await client.PutAsJsonAsync("/api/Account/PasswordUpdate", passwordUpdateDto), true, message => new GeneralResponse(false, message));
        }

        /// <summary>
        /// Only sends the confirmation mail to the new address; ConfirmationNewEmail makes the change.
        /// </summary>
        public async Task<GeneralResponse> ChangeEmail(ChangeEmailDto changeEmailDto)
        {
            var client = await httpService.GetServerAuthorizedHttpClientAsync();
            return await ReadResult(await client.PostAsJsonAsync("/api/Account/ChangeEmail", changeEmailDto), true, message => new GeneralResponse(false, message));
        }

        public async Task<LoginResponse> ConfirmationNewEmail(ConfirmationNewEmailDto confirmationNewEmailDto)
        {
            var result = await PostPublic("/api/Account/ConfirmationNewEmail", confirmationNewEmailDto, message => new LoginResponse(false, message));
            await KeepTokens(result);
            return result;
        }

        /// <summary>
        /// Stores the token pair of a successful answer; returns whether it did.
        /// </summary>
        private async Task<bool> KeepTokens(LoginResponse result)
        {
            if (!result.Flag || string.IsNullOrWhiteSpace(result.Token))
            {
                return false;
            }
            await authStateProvider.UpdateAuthenticationState(result.Token, result.RefreshToken);
            return true;
        }

        private async Task<T> PostPublic<T>(string url, object dto, Func<string, T> failed)
        {
            var client = await httpService.GetPublicHttpClientAsync();
            return await ReadResult(await client.PostAsJsonAsync(url, dto), false, failed);
        }

        /// <summary>
        /// Reads the answer's JSON. Failed public calls are not passed to CheckResponse, so a wrong
        /// password shows the server's message instead of leaving the page. A body that is not an
        /// answer becomes a failed one with the status as its message.
        /// </summary>
        private async Task<T> ReadResult<T>(HttpResponseMessage response, bool authorized, Func<string, T> failed)
        {
            if (authorized)
            {
                await httpService.CheckResponse(response);
            }
            try
            {
                T? result = await response.Content.ReadFromJsonAsync<T>();
                if (result != null)
                {
                    return result;
                }
            }
            catch (JsonException)
            {
            }
            return failed($"{(int)response.StatusCode} {response.ReasonPhrase}");
        }
    }
}
