/*
 * Renders a refreshable widget that shows one entity batch. InvokeAsync fetches the batch by id
 * through the injected app service, wraps it in EntityBatchDetailsViewModel and renders a fixed
 * Razor view, while the Widget attribute registers the refresh route and the script contributor.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchDetails;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchDetails
{
    /// <summary>
    /// The refresh URL must match the DetailsWidget route in EntityBatchesController.
    /// </summary>
    [Widget(
    RefreshUrl = "/BatchingWidgets/EntityBatches/DetailsWidget",
    ScriptTypes = new[] { typeof(EntityBatchDetailsScriptContributor) }
  )]
    public class EntityBatchDetailsViewComponent : GalralinViewComponent
    {
        // Assigned once in the constructor and read only by InvokeAsync.
        protected IEntityBatchesAppService _entityBatchesAppService;

        public EntityBatchDetailsViewComponent(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
        }

        // Wraps the batch DTO in a view model so the view can gain more fields later.
        public virtual async Task<IViewComponentResult> InvokeAsync(Guid id)
        {
            var dto = await _entityBatchesAppService.GetAsync(id).ConfigureAwait(false);
            var model = new EntityBatchDetailsViewModel
            {
                Entity = dto
            };
            // The app-relative path bypasses the default view-component view lookup, so the view
            // must stay at exactly this location.
            return View("~/Pages/Batching/Components/EntityBatchDetails/Default.cshtml", model);
        }
    }

    public class EntityBatchDetailsViewModel
    {
        public EntityBatchDto Entity { get; set; }
    }
}
