
namespace TalriNo.Shared.DTOs
{
    public class TalriNoConfigurationDto
    {
        /// <summary>
        /// Client settings by key, e.g. MapyCz:ApiKey.
        /// </summary>
        public Dictionary<string, string> Configuration { get; set; } = new();
    }
}
