/*
 * Extension methods that read a ClaimsPrincipal: the user id comes from the first NameIdentifier
 * claim and the email from the first Email claim, and each returns null when that claim is absent.
 */
using System.Security.Claims;

namespace TalriNo.SharedUI.Authentication
{
    public static class ClaimsPrincipalExtension
    {
        public static string GetUserId(this ClaimsPrincipal claimsPrincipal)
        {
            return claimsPrincipal.FindFirstValue(ClaimTypes.NameIdentifier);
        }

        public static string GetUserEmail(this ClaimsPrincipal claimsPrincipal)
        {
            return claimsPrincipal.FindFirstValue(ClaimTypes.Email);
        }
    }
}
