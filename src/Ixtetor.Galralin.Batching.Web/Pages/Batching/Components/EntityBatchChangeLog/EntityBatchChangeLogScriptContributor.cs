/*
 * Adds the change-log widget's script to a bundle. Unlike the actions script contributor, it
 * declares no jQuery dependency.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchChangeLog
{
    public class EntityBatchChangeLogScriptContributor : BundleContributor
    {
        public override void ConfigureBundle(BundleConfigurationContext context)
        {
            context.Files.Add("/Pages/Batching/Components/EntityBatchChangeLog/default.js");
        }
    }
}
