/*
 * Renders the change-log widget for one entity batch. InvokeAsync loads the batch's change records
 * from the app service and passes the result straight to a fixed Razor view as its model. The
 * Widget attribute links the component to the controller's ChangeLogWidget route for refreshes and
 * to its script and style contributors.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchChangeLog;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchChangeLog
{
    [Widget(
    RefreshUrl = "/BatchingWidgets/EntityBatches/ChangeLogWidget",
    ScriptTypes = new[] { typeof(EntityBatchChangeLogScriptContributor) },
  StyleTypes = new[] { typeof(EntityBatchChangeLogStyleContributor) }
)]
    public class EntityBatchChangeLogViewComponent : GalralinViewComponent
    {
        protected IEntityBatchesAppService _entityBatchesAppService;

        public EntityBatchChangeLogViewComponent(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
        }

        public virtual async Task<IViewComponentResult> InvokeAsync(Guid id)
        {
            var dto = await _entityBatchesAppService.GetChangeRecordsAsync(id).ConfigureAwait(false);
            // An absolute path keeps the view lookup independent of the component's name.
            return View("~/Pages/Batching/Components/EntityBatchChangeLog/Default.cshtml", dto);
        }
    }
}
