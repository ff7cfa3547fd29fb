/*
 * Stores one refresh token string and its expiry time for a user, linked by UserId through foreign
 * key attributes on both sides.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    public class RefreshToken
    {
        public int Id { get; set; }

        [ForeignKey("UserId")]
        public ApplicationUser? User { get; set; }
        [ForeignKey("User")]
        public string? UserId { get; set; }
        public string? RefToken { get; set; }
        public DateTime RefTokenExpiryTime { get; set; }
    }
}
