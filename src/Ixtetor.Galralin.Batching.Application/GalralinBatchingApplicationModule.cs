using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching;

[DependsOn(typeof(GalralinBatchingApplicationContractsModule))]
public class GalralinBatchingApplicationModule : GalralinModule
{
    /// <summary>
    /// The service is a singleton: it keeps the batches for the life of the process.
    /// </summary>
    public override void ConfigureServices(ServiceConfigurationContext context)
    {
        context.Services.AddHttpContextAccessor();
        context.Services.AddSingleton<IEntityBatchesAppService, EntityBatchesAppService>();
    }
}
