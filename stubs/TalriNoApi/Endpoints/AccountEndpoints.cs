// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.ComponentModel.DataAnnotations;
using System.Security.Claims;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Identity;
using TalriNo.Shared.DTOs;
using TalriNo.Shared.DTOs.ServiceResponses;
using TalriNo.Shared.Models;

namespace TalriNoApi.Endpoints;

/// <summary>
/// /api/Account: registration with e-mail confirmation, login and token refresh, password reset
/// and change, nickname and e-mail change. Every answer is a <c>GeneralResponse</c> or a
/// <c>LoginResponse</c>; a refusal has Flag false and a readable Message.
/// </summary>
public static class AccountEndpoints
{
    private static readonly PasswordHasher<ApplicationUser> Hasher = new();
    private const int MinPasswordLength = 6;

    public static void MapAccountEndpoints(this WebApplication app)
    {
        var account = app.MapGroup("/api/Account");

        account.MapPost("/Register", (CreateAccountDto dto, Store store, Mailer mailer) =>
        {
            if ((Api.Problems(dto) ?? PasswordProblem(dto.Password)) is { } problem) return No(problem);
            lock (store.Sync)
            {
                if (store.Users.Any(u => string.Equals(u.UserName, dto.UserName.Trim(), StringComparison.OrdinalIgnoreCase)))
                    return No("This user name is taken.");
                if (store.FindUser(dto.Email) != null)
                    return No("An account with this e-mail address exists already.");
                var user = new ApplicationUser
                {
                    UserName = dto.UserName.Trim(),
                    NormalizedUserName = dto.UserName.Trim().ToUpperInvariant(),
                    Email = dto.Email.Trim(),
                    NormalizedEmail = dto.Email.Trim().ToUpperInvariant(),
                };
                user.PasswordHash = Hasher.HashPassword(user, dto.Password);
                store.Users.Add(user);
                SendConfirmation(store, mailer, user);
                return Yes("The account has been created. Confirm your e-mail address with the link we have sent to it.");
            }
        });

        account.MapPost("/ConfirmationEmail", (ConfirmationEmailDto dto, Store store) =>
        {
            lock (store.Sync)
            {
                var user = store.User(dto.UserId);
                if (user == null || !MatchesToken(store, Key("confirm", dto.UserId), dto.Token, keep: true))
                    return No("This confirmation link is not valid. Ask for a new one.");
                user.EmailConfirmed = true;
                return Yes("Your e-mail address is confirmed. You can log in now.");
            }
        });

        account.MapPost("/ResendConfirmationEmail", (ResendConfirmationEmailDto dto, Store store, Mailer mailer) =>
        {
            lock (store.Sync)
            {
                var user = store.FindUser(dto.UserNameOrEmail);
                if (user == null) return No("There is no account with this user name or e-mail address.");
                if (user.EmailConfirmed) return No("This e-mail address is confirmed already. You can log in.");
                SendConfirmation(store, mailer, user);
                return Yes("We have sent the confirmation e-mail again.");
            }
        });

        account.MapPost("/Login", (LoginAccountDto dto, Store store, Tokens tokens) =>
        {
            lock (store.Sync)
            {
                var user = store.FindUser(dto.UserName);
                if (user == null || !PasswordMatches(user, dto.Password))
                    return NoLogin("Wrong user name or password.");
                if (!user.EmailConfirmed)
                    return NoLogin("Confirm your e-mail address first, with the link in the e-mail we have sent you.");
                if (!user.Enabled)
                    return NoLogin("This account is disabled.");
                return Results.Ok(tokens.Issue(store, user, "You are logged in."));
            }
        });

        account.MapPost("/RefreshToken", (RefreshTokenDto dto, Store store, Tokens tokens) =>
        {
            lock (store.Sync)
            {
                var user = store.User(tokens.UserIdOf(dto.Token));
                var stored = store.RefreshTokens.FirstOrDefault(r => r.UserId == user?.Id && r.RefToken == dto.RefreshToken);
                if (user == null || stored == null || stored.RefTokenExpiryTime < DateTime.UtcNow || !user.Enabled)
                    return NoLogin("Your session has expired. Log in again.");
                return Results.Ok(tokens.Issue(store, user, "The token has been refreshed."));
            }
        });

        account.MapPost("/ForgotPassword", (ForgotPasswordDto dto, Store store, Mailer mailer) =>
        {
            lock (store.Sync)
            {
                var user = store.FindUser(dto.UserNameOrEmail);
                if (user == null) return No("There is no account with this user name or e-mail address.");
                mailer.Send(user.Email, "Set a new password", "/login/resetpassword", user.Id,
                    NewToken(store, Key("reset", user.Id)));
                return Yes("We have sent you an e-mail with a link to set a new password.");
            }
        });

        account.MapPost("/ResetPassword", (ResetPasswordDto dto, Store store) =>
        {
            if ((Api.Problems(dto) ?? PasswordProblem(dto.NewPassword)) is { } problem) return No(problem);
            lock (store.Sync)
            {
                var user = store.User(dto.UserId);
                if (user == null || !MatchesToken(store, Key("reset", dto.UserId), dto.Token))
                    return No("This link for a new password is not valid (any more). Ask for a new one.");
                user.PasswordHash = Hasher.HashPassword(user, dto.NewPassword);
                return Yes("Your password has been changed. You can log in now.");
            }
        });

        account.MapPut("/PasswordUpdate", (PasswordUpdateDto dto, ClaimsPrincipal caller, Store store) =>
        {
            if ((Api.Problems(dto) ?? PasswordProblem(dto.NewPassword)) is { } problem) return No(problem);
            lock (store.Sync)
            {
                var user = store.User(caller.UserId());
                if (user == null) return No("Your account no longer exists.");
                if (!PasswordMatches(user, dto.OldPassword)) return No("The current password is wrong.");
                user.PasswordHash = Hasher.HashPassword(user, dto.NewPassword);
                return Yes("Your password has been changed.");
            }
        }).RequireAuthorization();

        account.MapPut("/SettingsUpdate", (SettingsUpdateDto dto, ClaimsPrincipal caller, Store store, Tokens tokens) =>
        {
            if (Api.Problems(dto) is { } problem) return NoLogin(problem);
            lock (store.Sync)
            {
                var user = store.User(caller.UserId());
                if (user == null) return NoLogin("Your account no longer exists.");
                user.NickName = dto.NickName.Trim();
                return Results.Ok(tokens.Issue(store, user, "Your nickname has been changed."));
            }
        }).RequireAuthorization();

        account.MapPost("/ChangeEmail", (ChangeEmailDto dto, ClaimsPrincipal caller, Store store, Mailer mailer) =>
        {
            var newEmail = dto.NewEmail?.Trim() ?? "";
            if (!new EmailAddressAttribute().IsValid(newEmail) || newEmail == "") return No("Enter a valid e-mail address.");
            lock (store.Sync)
            {
                var user = store.User(caller.UserId());
                if (user == null) return No("Your account no longer exists.");
                if (!PasswordMatches(user, dto.Password ?? "")) return No("The password is wrong.");
                if (store.FindUser(newEmail) is { } other && other != user)
                    return No("An account with this e-mail address exists already.");
                mailer.Send(newEmail, "Confirm your new e-mail address", "/settings/confirmationchangeemail", user.Id,
                    NewToken(store, Key("email", user.Id, newEmail)), newEmail);
                return Yes($"We have sent a link to {newEmail}. Follow it to confirm the change.");
            }
        }).RequireAuthorization();

        account.MapPost("/ConfirmationNewEmail", (ConfirmationNewEmailDto dto, Store store, Tokens tokens) =>
        {
            lock (store.Sync)
            {
                var user = store.User(dto.UserId);
                if (user == null || !MatchesToken(store, Key("email", dto.UserId, dto.NewEmail), dto.Token))
                    return NoLogin("This confirmation link is not valid (any more).");
                if (store.FindUser(dto.NewEmail) is { } other && other != user)
                    return NoLogin("An account with this e-mail address exists already.");
                user.Email = dto.NewEmail;
                user.NormalizedEmail = dto.NewEmail.ToUpperInvariant();
                user.EmailConfirmed = true;
                return Results.Ok(tokens.Issue(store, user, "Your e-mail address has been changed."));
            }
        });
    }

    private static IResult Yes(string message) => Results.Ok(new GeneralResponse(true, message));
    private static IResult No(string message) => Results.Ok(new GeneralResponse(false, message));
    private static IResult NoLogin(string message) => Results.Ok(new LoginResponse(false, message));

    private static string? PasswordProblem(string? password) =>
        (password ?? "").Length < MinPasswordLength ? $"The password must have at least {MinPasswordLength} characters." : null;

    private static bool PasswordMatches(ApplicationUser user, string password) =>
        user.PasswordHash != null && Hasher.VerifyHashedPassword(user, user.PasswordHash, password) != PasswordVerificationResult.Failed;

    private static string Key(string purpose, string? userId, string? extra = null) => $"{purpose}|{userId}|{extra?.Trim().ToUpperInvariant()}";

    private static string NewToken(Store store, string key) =>
        store.MailTokens[key] = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));

    /// <summary>Whether the token is the one mailed for this purpose; it is used up unless kept.</summary>
    private static bool MatchesToken(Store store, string key, string? token, bool keep = false) =>
        store.MailTokens.TryGetValue(key, out var stored) && stored == token && (keep || store.MailTokens.Remove(key));

    private static void SendConfirmation(Store store, Mailer mailer, ApplicationUser user) =>
        mailer.Send(user.Email, "Confirm your e-mail address", "/login/confirmationemail", user.Id,
            NewToken(store, Key("confirm", user.Id)));
}
