/*
 * Adds the details widget's script to a bundle. The jQuery dependency brings jQuery into the same
 * bundle, so the script can use it.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Packages.JQuery;
using Ixtetor.Galralin.Modularity;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchDetails
{
    [DependsOn(typeof(JQueryScriptContributor))]
    public class EntityBatchDetailsScriptContributor : BundleContributor
    {
        public override void ConfigureBundle(BundleConfigurationContext context)
        {
            context.Files.Add("/Pages/Batching/Components/EntityBatchDetails/default.js");
        }
    }
}
