/*
 * Adds the change-log widget's stylesheet to a bundle. The change-log view component's Widget
 * attribute lists this type.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchChangeLog
{
    public class EntityBatchChangeLogStyleContributor : BundleContributor
    {
        public override void ConfigureBundle(BundleConfigurationContext context)
        {
            context.Files.Add("/Pages/Batching/Components/EntityBatchChangeLog/default.css");
        }
    }
}
