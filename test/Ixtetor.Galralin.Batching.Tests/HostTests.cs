using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Ixtetor.Galralin.Batching.Tests;

public class HostTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _factory;

    public HostTests(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
    }

    /// <summary>
    /// The start checks the web module's object maps, so a host that serves a page has them valid.
    /// </summary>
    [Fact]
    public async Task Host_starts_and_leads_to_the_landing_page()
    {
        var response = await _factory.CreateClient().GetAsync("/");

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        Assert.Equal("/Batching", response.RequestMessage!.RequestUri!.AbsolutePath);
        Assert.Contains("<title>Batching</title>", await response.Content.ReadAsStringAsync());
    }

    [Theory]
    [InlineData("GalralinBatching.EntityBatches", true)]
    [InlineData("Other.Permission", false)]
    public async Task Main_menu_shows_entity_batches_only_with_the_permission(string permission, bool shown)
    {
        var client = _factory.WithWebHostBuilder(builder => builder.UseSetting("SignIn:Permissions:0", permission)).CreateClient();

        var html = await client.GetStringAsync("/Batching");
        var menu = html[html.IndexOf("<nav")..html.IndexOf("</nav>")];

        Assert.Equal(shown, menu.Contains("href=\"/Batching/EntityBatches\""));
        Assert.Equal(shown, menu.Contains("Batching</a>"));
    }
}
