using System.Security.Claims;
using System.Text.Json;

namespace TalriNo.SharedUI.Authentication
{
    public static class JwtParser
    {
        public static IEnumerable<Claim> ParseClaimsFromJwt(string jwt)
        {
            List<Claim> claims = new List<Claim>();
            // Only the payload, the second dot-separated part, is decoded. Values become
            // JsonElement, whose ToString gives strings without quotes and arrays as raw JSON
            // text.
            Dictionary<string, object>? keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, object>>(ParseBase64WithoutPadding(jwt.Split('.')[1]));

            // This must run before AddRange, because it removes the role key so the roles are not
            // added a second time as one raw claim.
            ExtractRolesFromJWT(claims, keyValuePairs);

            claims.AddRange(keyValuePairs.Select(kvp => new Claim(kvp.Key, kvp.Value.ToString())));

            return claims;
        }

        private static void ExtractRolesFromJWT(List<Claim> claims, Dictionary<string, object>? keyValuePairs)
        {
            keyValuePairs.TryGetValue(ClaimTypes.Role, out object? roles);
            if (roles != null)
            {

                //Takes the parse {"http://schemas.microsoft.com/ws/2008/06/identity/claims/role": "[\"Administrator\",\"Moderator\",\"Auditor\"","Member"]}, and cleans up the roles 
                //so filter adds each role with their corresponding claim
                string[] parsedRoles = roles.ToString().Trim().TrimStart('[').TrimEnd(']').Split(',');


                //Does a JWT contain multiple roles?
                if (parsedRoles.Length > 1)
                {
                    foreach (string parsedRole in parsedRoles)
                    {
                        //Role claim is added with the trim of " " in the parsedRole string
                        claims.Add(new Claim(ClaimTypes.Role, parsedRole.Trim('"')));
                    }

                }
                else
                {
                    //Role claim is added
                    claims.Add(new Claim(ClaimTypes.Role, parsedRoles[0].Trim('"')));
                }

                //Remove the old role_s key/value so the duplicate doesn't appear
                keyValuePairs.Remove(ClaimTypes.Role);
            }
        }

        private static byte[] ParseBase64WithoutPadding(string base64)
        {
            base64 = base64.Replace('-', '+').Replace('_', '/');
            // Puts back the padding that JWTs omit. For example, a 10-character segment has length
            // % 4 of 2, so "==" is added to reach 12. A remainder of 1 is invalid, and
            // FromBase64String throws FormatException.
            switch (base64.Length % 4)
            {
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
            }
            return Convert.FromBase64String(base64);
        }
    }
}
