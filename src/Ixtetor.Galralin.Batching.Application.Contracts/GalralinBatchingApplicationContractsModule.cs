using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching;

/// <summary>
/// The module's DTOs, service interface, localization resource, feature and permissions.
/// </summary>
public class GalralinBatchingApplicationContractsModule : GalralinModule
{
}
