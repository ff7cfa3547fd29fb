/*
 * Contract for the client-side account operations: registration, login and logout, token refresh,
 * password reset, email confirmation and account changes. Most calls return a GeneralResponse.
 * Login, settings update and new-email confirmation instead return a LoginResponse, and the two
 * token methods return a plain string.
 */
using TalriNo.Shared.DTOs;
using TalriNo.Shared.DTOs.ServiceResponses;

namespace TalriNo.SharedUI.Authentication
{
    public interface IAuthenticationService
    {
        Task<GeneralResponse> CreateAccount(CreateAccountDto createAccountDto);
        Task<LoginResponse> LoginAccount(LoginAccountDto loginAccountDto);
        Task Logout();
        Task<string> TryRefreshToken();

        Task<GeneralResponse> ForgotPassword(ForgotPasswordDto forgotPasswordDto);
        Task<GeneralResponse> ResetPassword(ResetPasswordDto resetPasswordDto);
        Task<GeneralResponse> ConfirmationEmail(ConfirmationEmailDto confirmationEmailDto);
        Task<GeneralResponse> ResendConfirmationEmail(ResendConfirmationEmailDto resendConfirmationEmailDto);
        Task<string> GetActualToken();

        Task<LoginResponse> SettingsUpdate(SettingsUpdateDto settingsUpdateDto);
        Task<GeneralResponse> PasswordUpdate(PasswordUpdateDto passwordUpdateDto);
        Task<GeneralResponse> ChangeEmail(ChangeEmailDto changeEmailDto);
        Task<LoginResponse> ConfirmationNewEmail(ConfirmationNewEmailDto confirmationNewEmailDto);

    }
}
