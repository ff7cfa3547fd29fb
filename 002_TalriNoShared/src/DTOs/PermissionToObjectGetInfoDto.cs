/*
 * Holds one object's type and Guid, with nullable existence, publication and role values that stay
 * null until assigned.
 */
using System;
using TalriNo.Shared.Models;

namespace TalriNo.Shared.DTOs
{
    public class PermissionToObjectGetInfoDto : BaseDto
    {
        public enmObjectType ObjectType { get; set; }
        public string Guid { get; set; }
        public bool? Exists { get; set; }
        public enmTripPublication? Publication { get; set; }
        public enmPermissionRole? Role { get; set; }
    }
}
