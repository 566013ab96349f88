/*
 * Menu item names for the batching menu contributor, all built from one prefix.
 */
namespace Ixtetor.Galralin.Batching.Web.Menus
{
    public class GalralinBatchingMenus
    {
        const string Prefix = "GalralinBatching";
        public const string GroupName = Prefix;

        public const string EntityBatches = Prefix + ".EntityBatches";
    }
}
