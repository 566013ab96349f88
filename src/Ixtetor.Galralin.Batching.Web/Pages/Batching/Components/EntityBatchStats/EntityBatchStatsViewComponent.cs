/*
 * Renders the stats widget for one entity batch. InvokeAsync fetches the batch's row-state data
 * from the app service and hands it unchanged to a fixed Razor view. The Widget attribute ties the
 * component to the controller's StatsWidget refresh route and its script contributor. No style
 * contributor is declared.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchStats;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchStats
{
    [Widget(
    RefreshUrl = "/BatchingWidgets/EntityBatches/StatsWidget",
    ScriptTypes = new[] { typeof(EntityBatchStatsScriptContributor) }
)]
    public class EntityBatchStatsViewComponent : GalralinViewComponent
    {
        protected IEntityBatchesAppService _entityBatchesAppService;

        public EntityBatchStatsViewComponent(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
        }

        public virtual async Task<IViewComponentResult> InvokeAsync(Guid id)
        {
            var dto = await _entityBatchesAppService.GetRowsStateAsync(id).ConfigureAwait(false);
            // An absolute path keeps the view lookup independent of the component's name.
            return View("~/Pages/Batching/Components/EntityBatchStats/Default.cshtml", dto);
        }
    }
}
