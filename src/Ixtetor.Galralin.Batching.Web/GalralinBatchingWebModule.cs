/*
 * Plugs the batching web UI into the module system in three phases. Before services are built, it
 * registers the localization resource for data annotations and adds this assembly as an MVC
 * application part. During configuration, it adds the menu contributor, embedded files, AutoMapper
 * maps, page authorization, script bundles and form-binding exclusions. After configuration, it
 * applies entity extension settings to the batch forms once. The DependsOn list makes the
 * contracts, ASP.NET Core, navigation, shared theme and AutoMapper modules load before this one.
 */
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.Localization;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Theme.Shared;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.GlobalFeatures;
using Ixtetor.Galralin.Batching.Localization;
using Ixtetor.Galralin.Batching.Web.Menus;
using Ixtetor.Galralin.Batching.Web.Pages;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches;
using Ixtetor.Galralin.GlobalFeatures;
using Ixtetor.Galralin.Modularity;
using Ixtetor.Galralin.ObjectExtending.Modularity;
using Ixtetor.Galralin.Threading;
using Ixtetor.Galralin.VirtualFileSystem;
using BatchingPages = Ixtetor.Galralin.Batching.Web.Pages.Batching;

namespace Ixtetor.Galralin.Batching.Web;

[DependsOn(
    typeof(GalralinBatchingApplicationContractsModule),
    typeof(GalralinBatchingAspNetCoreModule),
    typeof(GalralinBatchingUiNavigationModule),
    typeof(GalralinAspNetCoreMvcUiThemeSharedModule),
    typeof(GalralinAutoMapperModule)
    )]
public class GalralinBatchingWebModule : GalralinModule
{
    /// <summary>
    /// Static, so one runner is shared by every instance of this module in the process;
    /// PostConfigureServices uses it so the UI extension settings are applied only once.
    /// </summary>
    private static readonly OneTimeRunner OneTimeRunner = new();

    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<GalralinMvcDataAnnotationsLocalizationOptions>(options =>
        {
            // Validation messages on this assembly's view models are looked up in the batching
            // localization resource.
            options.AddAssemblyResource(
                typeof(GalralinBatchingResource),
                typeof(GalralinBatchingWebModule).Assembly
            );
        });

        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            // The assembly that holds these Razor pages is added only when it is not already an
            // application part, so its pages are not registered twice.
            mvcBuilder.AddApplicationPartIfNotExists(typeof(GalralinBatchingWebModule).Assembly);
        });
    }

    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        Configure<Ixtetor.Galralin.UI.Navigation.GalralinNavigationOptions>(options =>
        {
            options.MenuContributors.Add(new BatchingMenuContributor());
        });

        Configure<GalralinVirtualFileSystemOptions>(options =>
        {
            // Files embedded in this assembly are served through the virtual file system.
            options.FileSets.AddEmbedded<GalralinBatchingWebModule>();
        });

        context.Services.AddAutoMapperObjectMapper<GalralinBatchingWebModule>();
        Configure<GalralinAutoMapperOptions>(options =>
        {
            // With validate: true, the maps in this assembly are checked, so a destination member
            // that is neither mapped nor ignored shows up as a configuration error.
            options.AddMaps<GalralinBatchingWebModule>(validate: true);
        });
        
        Configure<RazorPagesOptions>(options =>
        {
            //Configure authorization.
            if (GlobalFeatureManager.Instance.IsEnabled<EntityBatchFeature>())
            {
                options.Conventions.AuthorizePage("/Batching/EntityBatches/Index", "GalralinBatching.EntityBatches");
                options.Conventions.AuthorizePage("/Batching/EntityBatches/Details", "GalralinBatching.EntityBatches");
                options.Conventions.AuthorizePage("/Batching/EntityBatches/ActionModal", "GalralinBatching.EntityBatches");
                options.Conventions.AuthorizePage("/Batching/EntityBatches/CreateModal", "GalralinBatching.EntityBatches");
                options.Conventions.AuthorizePage("/Batching/EntityBatches/EditModal", "GalralinBatching.EntityBatches");
                options.Conventions.AuthorizePage("/Batching/EntityBatches/ImportFromFileModal", "GalralinBatching.EntityBatches");
            }
        });

        // Adds the Uppy script contributor to the bundles of the index page and the details page.
        ConfigureBundles();

        Configure<GalralinAspNetCoreMvcOptions>(options =>
        {
            // Both create types are excluded from automatic body binding on conventional
            // controllers; one of them carries a stream.
            options.ConventionalControllers.FormBodyBindingIgnoredTypes.Add(typeof(EntityBatchCreateDto));
            options.ConventionalControllers.FormBodyBindingIgnoredTypes.Add(typeof(EntityBatchCreateInputWithStream));
        });
    }

    public override void PostConfigureServices(ServiceConfigurationContext context)
    {
        OneTimeRunner.Run(() =>
        {
            // Applies the extension properties configured for the Batching module's EntityBatch
            // entity to the create form and to both the update form and the import form.
            ModuleExtensionConfigurationHelper
                .ApplyEntityConfigurationToUi(
                    "Batching",
                    "EntityBatch",
                    createFormTypes: new[] { typeof(EntityBatchCreateViewModel) },
                    editFormTypes: new[]
                    {
                        typeof(EntityBatchUpdateViewModel),
                        typeof(EntityBatchImportFromFileViewModel)
                    });
        });
    }

    private void ConfigureBundles()
    {
        Configure<GalralinBundlingOptions>(options =>
        {
            // Each bundle is keyed by its page model's full type name, so renaming or moving
            // IndexModel or DetailsModel changes which bundle gets configured.
            options.ScriptBundles
                .Configure(
                    typeof(BatchingPages.EntityBatches.IndexModel).FullName!,
                        configuration =>
                        {
                            configuration.AddContributors(
                                typeof(Ixtetor.Galralin.AspNetCore.Mvc.UI.Packages.Uppy.UppyScriptContributor)
                            );
                        }
                    );

            options.ScriptBundles
                .Configure(
                    typeof(BatchingPages.EntityBatches.DetailsModel).FullName!,
                    configuration =>
                        {
                            configuration.AddContributors(
                                typeof(Ixtetor.Galralin.AspNetCore.Mvc.UI.Packages.Uppy.UppyScriptContributor)
                            );
                        }
                    );
        });
    }
}
