using System.ComponentModel.DataAnnotations;

namespace TalriNo.Shared.Models
{
    /// <summary>
    /// Kind of object a permission refers to. Only trips exist.
    /// </summary>
    public enum enmObjectType
    {
        otTrip = 1,
    }

    /// <summary>
    /// Role definuje, jaké má user právo (může, nemůže) k editaci, prohlížení nebo nic.
    /// Uživatel u přiřazování práv k cestě může nastavit jen definiované role.
    /// </summary>
    public enum enmPermissionRole
    {
        /// <summary>
        /// prNone is 0, the default of an uninitialised role. It has no display name, and neither
        /// has prOwner.
        /// </summary>
        prNone = 0x00,
        /// <summary>
        /// Uživatelské jméno je součást celkové databáze uživatelů, a může tak být předáno jako nositel práv k cestě.
        /// </summary>
        [Display(Name = "PermissionRole_Forbidden", ResourceType = typeof(Resources.Model))]
        prForbidden = 0x01,
        /// <summary>
        /// Role invited slouží jako přechodná role při pozvánce s návazností na registraci. Na uživatelském jménu se nic nemění.
        /// </summary>
        [Display(Name = "PermissionRole_Invited", ResourceType = typeof(Resources.Model))]
        prInvited = 0x02,
        [Display(Name = "PermissionRole_Visitor", ResourceType = typeof(Resources.Model))]
        prVisitor = 0x03,
        [Display(Name = "PermissionRole_Editor", ResourceType = typeof(Resources.Model))]
        prEditor = 0x04,
        prOwner = 0x05,
        /// <summary>
        /// Companion who confirmed taking part without editing; FutureRole is the role the
        /// companion gets later.
        /// </summary>
        [Display(Name = "PermissionRole_ConfirmedPassiveCompanion", ResourceType = typeof(Resources.Model))]
        Trip_ConfirmedPassiveCompanion = 0x06,
    }
}
