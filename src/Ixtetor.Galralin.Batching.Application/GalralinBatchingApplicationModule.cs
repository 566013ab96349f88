using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching;

[DependsOn(
    typeof(GalralinBatchingApplicationContractsModule),
    typeof(GalralinAutoMapperModule)
    )]
public class GalralinBatchingApplicationModule : GalralinModule
{
}
