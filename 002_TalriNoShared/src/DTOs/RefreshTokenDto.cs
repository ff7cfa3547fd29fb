/*
 * Pairs an access token with its refresh token; either one may be null.
 */
namespace TalriNo.Shared.DTOs
{
    public class RefreshTokenDto
    {
        public string? Token { get; set; }
        public string? RefreshToken { get; set; }
    }
}
