/*
 * Renders the actions widget for one entity batch. InvokeAsync asks the app service which actions
 * are granted for that batch, then puts the id and the returned list into EntityBatchActionsModel.
 * It renders a fixed Razor view with that model. The view checks each action through CanDo. The
 * Widget attribute ties the component to the controller's ActionsWidget refresh route and to its
 * script and style contributors.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Widgets;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchActions;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchActions
{
    [Widget(
    RefreshUrl = "/BatchingWidgets/EntityBatches/ActionsWidget",
    ScriptTypes = new[] { typeof(EntityBatchActionsScriptContributor) },
  StyleTypes = new[] { typeof(EntityBatchActionsStyleContributor) }
)]
    public class EntityBatchActionsViewComponent : GalralinViewComponent
    {
        protected IEntityBatchesAppService _entityBatchesAppService;

        public EntityBatchActionsViewComponent(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
        }

        public virtual async Task<IViewComponentResult> InvokeAsync(Guid id)
        {
            var grantedActionsResult = await _entityBatchesAppService.GetGrantedActionsAsync(id).ConfigureAwait(false);
            // HideAction is always set to true here, whatever actions are granted.
            var model = new EntityBatchActionsModel
            {
                Id = id,
                HideAction = true,
                GrantedActions = grantedActionsResult
            };
            // An absolute view path means the view is found without relying on the component's
            // naming convention.
            return View("~/Pages/Batching/Components/EntityBatchActions/Default.cshtml", model);
        }

        public class EntityBatchActionsModel
        {
            [HiddenInput]
            public Guid Id { get; set; }
            public bool HideAction { get; set; }
            public Galralin.Application.Dtos.ListResultDto<string> GrantedActions { get; set; }

            /// <summary>
            /// Returns false when GrantedActions is null. Otherwise it does an exact,
            /// case-sensitive string match. For example, with granted items ["Edit"], CanDo("Edit")
            /// is true and CanDo("edit") is false.
            /// </summary>
            public bool CanDo(string entityAction)
            {
                return GrantedActions?.Items.Contains(entityAction) == true;
            }
        }
    }
}
