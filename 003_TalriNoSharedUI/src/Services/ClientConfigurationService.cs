/*
 * Loads key/value client configuration from the server once and serves it from an in-memory
 * dictionary. LoadConfigurationAsync resolves iTalriNoService from a new scope that is disposed
 * when the call ends. It uses a semaphore with a second check of _isLoaded so that concurrent
 * callers trigger at most one fetch at a time. GetValue and MapyCzApiKey return null until loading
 * succeeds or when a key is absent.
 */
using Microsoft.Extensions.DependencyInjection;
using TalriNo.Shared.DTOs;

namespace TalriNo.SharedUI.Services
{
    /// <summary>
    /// Service for loading and caching client configuration from server.
    /// </summary>
    public class ClientConfigurationService : IClientConfigurationService
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        /// <summary>
        /// Replaced as a whole on load rather than changed in place, so a reader sees either the
        /// old or the new dictionary.
        /// </summary>
        private Dictionary<string, string> _configuration = new();
        private bool _isLoaded = false;
        private readonly SemaphoreSlim _loadSemaphore = new(1, 1);

        public ClientConfigurationService(IServiceScopeFactory serviceScopeFactory)
        {
            _serviceScopeFactory = serviceScopeFactory;
        }

        public bool IsLoaded => _isLoaded;

        public string? MapyCzApiKey => GetValue("MapyCz:ApiKey");

        public string? GetValue(string key)
        {
            _configuration.TryGetValue(key, out var value);
            return value;
        }

        public Dictionary<string, string> GetAllConfiguration()
        {
            // Returns a copy, so callers cannot change the cached values.
            return new Dictionary<string, string>(_configuration);
        }

        public async Task LoadConfigurationAsync()
        {
            if (_isLoaded) return;

            await _loadSemaphore.WaitAsync();
            try
            {
                // A caller that waited on the semaphore finds the flag already set by the first
                // caller and returns without fetching again.
                if (_isLoaded) return;

                using var scope = _serviceScopeFactory.CreateScope();
                var talriNoService = scope.ServiceProvider.GetRequiredService<iTalriNoService>();
                
                var config = await talriNoService.GetConfigurationAsync();
                // When the response or its Configuration is null, _isLoaded stays false and the
                // next call fetches again.
                if (config?.Configuration != null)
                {
                    _configuration = new Dictionary<string, string>(config.Configuration);
                    _isLoaded = true;
                }
            }
            finally
            {
                _loadSemaphore.Release();
            }
        }
    }
}
