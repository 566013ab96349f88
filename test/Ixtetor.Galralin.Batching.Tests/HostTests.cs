/*
 * Boots the host with one permission given to the signed-in user through configuration, then
 * checks the landing page title and whether the main menu links to the entity batches page.
 */
using System.Text.RegularExpressions;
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

    // The start checks the web module's object maps, so a host that serves the landing page has them valid.
    [Theory]
    [InlineData("GalralinBatching.EntityBatches", true)]
    [InlineData("Other.Permission", false)]
    public async Task Host_starts_and_its_menu_shows_entity_batches_only_with_the_permission(string permission, bool shown)
    {
        // WithWebHostBuilder builds a separate host for each case. The key SignIn:Permissions:0
        // sets the first element of that configuration array.
        var client = _factory.WithWebHostBuilder(builder => builder.UseSetting("SignIn:Permissions:0", permission)).CreateClient();

        var html = await client.GetStringAsync("/");

        Assert.Contains("<title>Batching</title>", html);
        // Only the text before the first </nav> is searched, so links elsewhere on the page don't
        // count. A page without </nav> makes IndexOf give -1 and the range throw.
        Assert.Equal(shown, Regex.IsMatch(html[..html.IndexOf("</nav>")], "Batching</a>[\\s\\S]*href=\"/Batching/EntityBatches\""));
    }
}
