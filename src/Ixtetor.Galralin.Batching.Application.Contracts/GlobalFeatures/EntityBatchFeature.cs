namespace Ixtetor.Galralin.Batching.GlobalFeatures;

/// <summary>
/// Enabled by the application; with it enabled, the entity batch pages require their permission.
/// </summary>
public class EntityBatchFeature
{
}
