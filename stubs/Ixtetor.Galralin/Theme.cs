// Stand-in of the Galralin framework: the shared theme, with its layout, page toolbar and galralin.js.
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.VirtualFileSystem;

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Theme.Shared
{
    [DependsOn(typeof(GalralinAutoMapperModule))]
    public class GalralinAspNetCoreMvcUiThemeSharedModule : GalralinModule
    {
        public override void PreConfigureServices(ServiceConfigurationContext context)
        {
            PreConfigure<IMvcBuilder>(mvcBuilder =>
                mvcBuilder.AddApplicationPartIfNotExists(typeof(GalralinAspNetCoreMvcUiThemeSharedModule).Assembly));
        }

        public override void ConfigureServices(ServiceConfigurationContext context)
        {
            Configure<GalralinVirtualFileSystemOptions>(options =>
                options.FileSets.AddEmbedded<GalralinAspNetCoreMvcUiThemeSharedModule>());
        }
    }
}

namespace Ixtetor.Galralin.AspNetCore.Mvc.UI.Theme.Shared.Pages.Shared.Components.GalralinPageToolbar
{
    // Renders the toolbar items configured for a page; none are configured here.
    public class GalralinPageToolbarViewComponent : GalralinViewComponent
    {
        public IViewComponentResult Invoke(string pageName) => Content(string.Empty);
    }
}
