// Stand-in for the unserved Blazor.Bootstrap package, written from its callers in
// 003_TalriNoSharedUI: only the members they use.
namespace Microsoft.Extensions.DependencyInjection;

/// <summary>Registration of the BlazorBootstrap components.</summary>
public static class BlazorBootstrapServiceCollectionExtensions
{
    /// <summary>
    /// The components need no service of their own (SortableList takes the host's IJSRuntime), so
    /// this registers nothing; it is kept for the callers.
    /// </summary>
    public static IServiceCollection AddBlazorBootstrap(this IServiceCollection services) => services;
}
