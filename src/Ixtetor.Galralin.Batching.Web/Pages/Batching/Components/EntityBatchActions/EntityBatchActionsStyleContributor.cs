/*
 * Adds the actions widget's stylesheet to a bundle. The Widget attribute on the actions view
 * component lists this type.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchActions
{
    public class EntityBatchActionsStyleContributor : BundleContributor
    {
        public override void ConfigureBundle(BundleConfigurationContext context)
        {
            context.Files.Add("/Pages/Batching/Components/EntityBatchActions/default.css");
        }
    }
}
