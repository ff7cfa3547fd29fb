using System.Net.Http.Json;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// IsLoaded reports whether LoadConfigurationAsync has finished. GetValue and MapyCzApiKey
    /// return null for absent keys, so values read before loading are null.
    /// </summary>
    public interface IClientConfigurationService
    {
        /// <summary>
        /// Get value for key. If not exists return null.
        /// </summary>
        /// <param name="key">Key for test.</param>
        /// <returns>Return value for key. If not exists return null.</returns>
        string GetValue(string key);

        /// <summary>
        /// Return all configuration.
        /// </summary>
        /// <returns>All configuration otherwize empty new collection.</returns>
        Dictionary<string, string> GetAllConfiguration();

        /// <summary>
        /// Return mapy.cz api key. If not present return null.
        /// </summary>
        string? MapyCzApiKey { get; }

        /// <summary>
        /// True if configuration is already loaded from config file.
        /// </summary>
        bool IsLoaded { get; }

        /// <summary>
        /// Load configuration.
        /// </summary>
        /// <returns>none</returns>
        Task LoadConfigurationAsync();
    }
}
