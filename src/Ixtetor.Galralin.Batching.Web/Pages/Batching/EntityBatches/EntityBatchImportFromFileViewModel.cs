/*
 * Form model for the import modal. It declares no members, so any data it holds comes through its
 * ExtensibleObject base.
 */
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.ObjectExtending;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public class EntityBatchImportFromFileViewModel : ExtensibleObject
    {
    }
}
