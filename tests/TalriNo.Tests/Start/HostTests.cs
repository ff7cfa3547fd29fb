using System.Net;
using Microsoft.AspNetCore.Mvc.Testing;

namespace TalriNo.Tests.Start;

/// <summary>
/// The client's own host (001_TalriNo/src/Program.cs), as a browser loads an address from it.
/// </summary>
public class HostTests
{
    [Fact]
    public async Task A_page_with_Authorize_loaded_by_its_address_is_left_to_the_router()
    {
        using var host = new WebApplicationFactory<Program>();
        var response = await host.CreateClient().GetAsync("trips/create");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Contains("_framework/blazor.web.js", await response.Content.ReadAsStringAsync());
    }
}
