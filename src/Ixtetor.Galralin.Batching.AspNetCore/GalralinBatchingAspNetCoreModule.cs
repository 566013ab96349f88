/*
 * Adds this assembly to MVC's application parts during pre-configuration, unless it is already
 * there, so its controllers, among them the batch API controller, are found and routed.
 */
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching;

/// <summary>
/// Serves the module's HTTP API.
/// </summary>
[DependsOn(typeof(GalralinBatchingApplicationContractsModule))]
public class GalralinBatchingAspNetCoreModule : GalralinModule
{
    public override void PreConfigureServices(ServiceConfigurationContext context)
    {
        PreConfigure<IMvcBuilder>(mvcBuilder =>
        {
            mvcBuilder.AddApplicationPartIfNotExists(typeof(GalralinBatchingAspNetCoreModule).Assembly);
        });
    }
}
