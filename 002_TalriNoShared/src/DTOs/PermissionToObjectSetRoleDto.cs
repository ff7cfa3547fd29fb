/*
 * Names an object by type and numeric Id, and carries the role to set on it plus an optional
 * future role.
 */
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PermissionToObjectSetRoleDto : BaseDto
    {
        public enmObjectType ObjectType { get; set; }
        public int ObjectId { get; set; }
        /// <summary>
        /// Both user identifiers are nullable, and nothing here requires that either one is set.
        /// </summary>
        public string? UserId { get; set; }
        public string? UserEmail { get; set; }
        public enmPermissionRole Role { get; set; }
        public enmPermissionRole? FutureRole { get; set; }
    }
}
