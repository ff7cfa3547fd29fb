using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace TalriNo.Shared.Models
{
    /// <summary>
    /// Whether a checklist belongs to one trip or serves as a template copied into trips.
    /// </summary>
    public enum enmCheckListType
    {
        /// <summary>
        /// Data kontrolního seznamu se uloží společně s cestou a na jednom místě zde. 
        /// Všichni editoři mohou data editovat.
        /// </summary>
        [Display(Name = "CheckListType_List", ResourceType = typeof(Resources.Model))]
        cltList = 1,

        /// <summary>
        /// Kontrolní seznam je šablona použitelná pro celou aplikaci.
        /// Každý si má možnost vzít šablonu a použít ji při vlastním plánování.
        /// Data si každý kopíruje do své cesty. 
        /// V rámci jedné cesty mohou seznam editovat pouze editoři dané cesty.
        /// </summary>
        [Display(Name = "CheckListType_Template", ResourceType = typeof(Resources.Model))]
        cltTemplate = 2,
    }
}
