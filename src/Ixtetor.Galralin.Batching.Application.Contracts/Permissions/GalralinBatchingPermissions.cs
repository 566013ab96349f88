/*
 * Permission names; the batch API controller requires EntityBatches, that is
 * "GalralinBatching.EntityBatches".
 */
namespace Ixtetor.Galralin.Batching.Permissions;

public static class GalralinBatchingPermissions
{
    public const string GroupName = "GalralinBatching";

    public const string EntityBatches = GroupName + ".EntityBatches";
}
