// Part of TalriNoApi, the stand-in for the unreachable TalriNo API server (see Program.cs).
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using Microsoft.IdentityModel.Tokens;
using TalriNo.Shared.DTOs.ServiceResponses;
using TalriNo.Shared.Models;

namespace TalriNoApi;

/// <summary>
/// Access tokens (JWT, signed with the key from the setting <c>Jwt:Key</c>) and refresh tokens.
/// The claims carry the long claim-type URIs, which the client's JWT parser copies verbatim and
/// its pages look up: user id, public name and e-mail, plus <c>username</c>; <c>exp</c> comes
/// from the lifetime.
/// </summary>
public sealed class Tokens(IConfiguration configuration)
{
    private readonly SymmetricSecurityKey key = new(Encoding.UTF8.GetBytes(
        configuration["Jwt:Key"] ?? throw new InvalidOperationException("The setting Jwt:Key is missing.")));
    private string Issuer => configuration["Jwt:Issuer"] ?? "TalriNoApi";
    private string Audience => configuration["Jwt:Audience"] ?? "TalriNo";

    public TokenValidationParameters Parameters(bool validateLifetime) => new()
    {
        ValidIssuer = Issuer,
        ValidAudience = Audience,
        IssuerSigningKey = key,
        ValidateLifetime = validateLifetime,
        ClockSkew = TimeSpan.FromSeconds(30),
    };

    /// <summary>A new token pair for the user; the refresh token replaces the user's stored one. Run under the store's lock.</summary>
    public LoginResponse Issue(Store store, ApplicationUser user, string message)
    {
        Claim[] claims =
        [
            new(ClaimTypes.NameIdentifier, user.Id),
            new(ClaimTypes.Name, user.PublicUserName ?? ""),
            new(ClaimTypes.Email, user.Email ?? ""),
            new("username", user.UserName ?? ""),
        ];
        var jwt = new JwtSecurityToken(Issuer, Audience, claims,
            expires: DateTime.UtcNow.AddMinutes(configuration.GetValue("Jwt:AccessTokenMinutes", 30)),
            signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256));
        var refreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        store.RefreshTokens.RemoveAll(r => r.UserId == user.Id);
        store.RefreshTokens.Add(new RefreshToken
        {
            Id = store.NextId(),
            UserId = user.Id,
            RefToken = refreshToken,
            RefTokenExpiryTime = DateTime.UtcNow.AddDays(configuration.GetValue("Jwt:RefreshTokenDays", 7)),
        });
        return new LoginResponse(true, message, new JwtSecurityTokenHandler().WriteToken(jwt), refreshToken);
    }

    /// <summary>The user id of a token this server signed, expired or not; null for any other text.</summary>
    public string? UserIdOf(string? token)
    {
        try
        {
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            return handler.ValidateToken(token, Parameters(validateLifetime: false), out _).FindFirstValue(ClaimTypes.NameIdentifier);
        }
        catch (Exception e) when (e is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }
}

/// <summary>
/// Writes the account mails to the log, each with the full link to the client page that handles
/// it. The client's base address is the setting <c>ClientBaseUrl</c>.
/// </summary>
public sealed class Mailer(IConfiguration configuration, ILogger<Mailer> logger)
{
    /// <summary>Mails a link to a client page; the token travels Base64Url-encoded, and the page decodes it.</summary>
    public void Send(string? to, string subject, string page, string userId, string token, string? newEmail = null)
    {
        var link = (configuration["ClientBaseUrl"] ?? "http://127.0.0.1:5000").TrimEnd('/') + page
            + "?userid=" + Uri.EscapeDataString(userId)
            + (newEmail == null ? "" : "&newemail=" + Uri.EscapeDataString(newEmail))
            + "&token=" + Base64UrlEncoder.Encode(token);
        logger.LogInformation("Mail to {To}: {Subject}\n{Link}", to, subject, link);
    }
}
