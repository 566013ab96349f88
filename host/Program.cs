/*
 * Builds and runs the web host for the batching modules. It turns on the EntityBatchFeature global
 * feature and registers BatchingHostModule's services. It adds an authentication scheme that signs
 * in every request, serves node_modules under /libs when that folder exists, and sends the site
 * root to /Batching.
 */
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Options;
using Ixtetor.Galralin.Batching;
using Ixtetor.Galralin.Batching.GlobalFeatures;
using Ixtetor.Galralin.Batching.Web;
using Ixtetor.Galralin.GlobalFeatures;
using Ixtetor.Galralin.Modularity;

// This runs before the builder is created, so the feature is already on when the modules below
// register their services.
GlobalFeatureManager.Instance.Enable<EntityBatchFeature>();

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddApplication<BatchingHostModule>();
// The same name is the default scheme and the registered scheme, so every request authenticates
// through SignInStandIn without naming a scheme.
builder.Services.AddAuthentication(SignInStandIn.SchemeName)
    .AddScheme<AuthenticationSchemeOptions, SignInStandIn>(SignInStandIn.SchemeName, null);

var app = builder.Build();
var libs = Path.Combine(app.Environment.ContentRootPath, "node_modules");
// PhysicalFileProvider throws for a root directory that does not exist, so the mapping is added
// only when the folder is there.
if (Directory.Exists(libs))
{
    // A file such as node_modules/jquery/dist/jquery.min.js is served as
    // /libs/jquery/dist/jquery.min.js, the path the jQuery script contributor names.
    app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(libs), RequestPath = "/libs" });
}
app.MapGet("/", () => Results.Redirect("/Batching"));
app.InitializeApplication();
app.Run();

[DependsOn(
    typeof(GalralinBatchingWebModule),
    typeof(GalralinBatchingApplicationModule)
    )]
public class BatchingHostModule : GalralinModule
{
}

// Stand-in for sign-in: every request is signed in as the user that appsettings.json names
// (SignIn:UserName), with a permission claim for each name in SignIn:Permissions.
public class SignInStandIn(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder, IConfiguration configuration)
    : AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
    public const string SchemeName = "SignInStandIn";

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        // With no SignIn:Permissions section, Get returns null and the list is empty.
        // SignIn:UserName must be set, because Claim throws ArgumentNullException on a null value.
        var claims = (configuration.GetSection("SignIn:Permissions").Get<string[]>() ?? [])
            .Select(permission => new Claim("permission", permission))
            .Append(new Claim(ClaimTypes.Name, configuration["SignIn:UserName"]));
        // A non-empty authentication type makes the identity count as authenticated; without it
        // the user would be anonymous to [Authorize].
        var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, SchemeName));
        return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, SchemeName)));
    }
}

public partial class Program
{
}
