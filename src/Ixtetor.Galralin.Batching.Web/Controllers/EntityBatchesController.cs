/*
 * Serves the refresh endpoints for four entity-batch widgets. Each GET action takes a batch id
 * from the query string and passes it in an anonymous object to a view component, which renders
 * that widget's HTML fragment. The routes under BatchingWidgets/EntityBatches match the RefreshUrl
 * values on the stats, actions and change-log widgets, so a route changed here must also be
 * changed there.
 */
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc;
using System;
using System.Dynamic;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.ObjectExtending;
using Ixtetor.Galralin.Json;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchStats;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchActions;

namespace Ixtetor.Galralin.Batching.Web.Controllers
{
  [Area("galralin-batching")]
  [Route("BatchingWidgets/EntityBatches")]
  [RemoteService(false), ApiExplorerSettings(IgnoreApi = true)]
  public class EntityBatchesController : GalralinController
  {
    public EntityBatchesController()
    {
      // Object mapping in this controller uses the web module's mapping configuration.
      ObjectMapperContext = typeof(GalralinBatchingWebModule);
    }

    [HttpGet, Route("StatsWidget")]
    public virtual IActionResult StatsWidget(Guid id)
    {
      // The anonymous property is named id so that it binds by name to the InvokeAsync(Guid id)
      // parameter. Renaming either side breaks the binding.
      return ViewComponent(typeof(EntityBatchStatsViewComponent),
        new { id = id });
    }


    [HttpGet, Route("ActionsWidget")]
    public virtual IActionResult ActionsWidget(Guid id)
    {
      return ViewComponent(typeof(EntityBatchActionsViewComponent),
        new { id = id });
    }

    [HttpGet, Route("DetailsWidget")]
    public virtual IActionResult DetailsWidget(Guid id)
    {
      return ViewComponent(typeof(Pages.Batching.Components.EntityBatchDetails.EntityBatchDetailsViewComponent),
        new { id = id });
    }

    [HttpGet, Route("ChangeLogWidget")]
    public virtual IActionResult ChangeLogWidget(Guid id)
    {
      return ViewComponent(typeof(Pages.Batching.Components.EntityBatchChangeLog.EntityBatchChangeLogViewComponent),
        new { id = id });
    }
  }
}
