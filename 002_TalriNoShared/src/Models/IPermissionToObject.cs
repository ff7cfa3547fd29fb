/*
 * Declares the user, publication, role and optional new-user right fields shared by objects
 * carrying permissions, plus the Right levels.
 */
using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    public interface IPermissionToObject
    {
        string ApplicationUserId { get; set; }

        enmTripPublication Publication { get; set; }

        Right? NewUserRight { get; set; }

        enmPermissionRole Role { get; set; }

    }

    public enum Right
    {
        /// <summary>
        /// Starts at 1, so a zero value matches no member.
        /// </summary>
        [Display(Name = "Right_View", ResourceType = typeof(Resources.Model))]
        View = 1,
        [Display(Name = "Right_Edit", ResourceType = typeof(Resources.Model))]
        Edit = 2,
    }
}
