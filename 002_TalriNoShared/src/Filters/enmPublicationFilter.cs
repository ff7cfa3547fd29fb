/*
 * Lists publication filter choices; values start at 1, so zero names no member.
 */
using System.ComponentModel.DataAnnotations;
using System.Resources;
using TalriNo.Shared.Resources;

namespace TalriNo.Shared.Filters
{
    public enum enmPublicationFilter
    {
        pfOwn = 0x01,
        pfOwnAndVisitor  = 0x02,
        pfPublic = 0x03,
        pfOwnAndPublic = 0x04,
    }
}
