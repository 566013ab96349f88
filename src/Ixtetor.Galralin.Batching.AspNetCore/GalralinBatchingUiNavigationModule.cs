using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching;

/// <summary>
/// The module's navigation; its menu contributor is registered by the web module.
/// </summary>
[DependsOn(typeof(GalralinBatchingApplicationContractsModule))]
public class GalralinBatchingUiNavigationModule : GalralinModule
{
}
