/*
 * Backs a modal that applies one named workflow action to a batch. The GET handler loads the
 * batch, uses the action name to decide whether a reason is needed, and picks the matching view
 * model. The POST handler maps the bound view model to both update inputs and calls the app
 * service method named by the action. Id and EntityAction bind on GET and are posted back as
 * hidden inputs, so both requests carry them.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Domain.Entities;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches;

public class ActionModalModel : GalralinBatchingPageModel
{
    protected IEntityBatchesAppService _entityBatchesAppService;

    [HiddenInput]
    [BindProperty(SupportsGet = true)]
    public Guid Id { get; set; }

    [HiddenInput]
    [BindProperty(SupportsGet = true)]
    public string EntityAction { get; set; }

    public bool ReasonRequired { get; set; }

    [BindProperty]
    public EntityBatchActionViewModel EntityBatch { get; set; }

    public EntityBatchDto Dto { get; set; }
    
    public ActionModalModel(IEntityBatchesAppService entityBatchesAppService)
    {
        _entityBatchesAppService = entityBatchesAppService;

        EntityBatch = new EntityBatchActionViewModel();
        Dto = new EntityBatchDto();
    }

    public virtual async Task OnGetAsync()
    {
        // The check ignores case, so "Cancel" and "REJECT" both set ReasonRequired.
        ReasonRequired = ActionsRequiredReason.Contains(EntityAction.ToLowerInvariant());

        Dto = await _entityBatchesAppService.GetAsync(Id).ConfigureAwait(false);

        // The reason variant adds Required and a 5 to 1024 character length, so the form shows
        // those rules only for cancel and reject.
        EntityBatch = ReasonRequired
            ? ObjectMapper.Map<EntityBatchDto, EntityBatchActionViewModelWithReason>(Dto)
            : ObjectMapper.Map<EntityBatchDto, EntityBatchActionViewModel>(Dto);
    }

    public virtual async Task<IActionResult> OnPostAsync()
    {
        // Both inputs are built before the action is checked, and each branch uses only one of
        // them: cancel and reject take the one with a reason, and every other action takes the
        // plain one.
        var updateInput = ObjectMapper.Map<EntityBatchActionViewModel, EntityBatchUpdateInput>(EntityBatch);
        var updateInputWithReason = ObjectMapper.Map<EntityBatchActionViewModel, EntityBatchUpdateInputWithReason>(EntityBatch);

        switch (EntityAction.ToLowerInvariant())
        {
            case "cleardata":
                await _entityBatchesAppService.ClearDataAsync(Id, updateInput).ConfigureAwait(false);
                break;
            case "submit":
                await _entityBatchesAppService.SubmitAsync(Id, updateInput).ConfigureAwait(false);
                break;
            case "accept":
                await _entityBatchesAppService.AcceptAsync(Id, updateInput).ConfigureAwait(false);
                break;
            case "approve":
                await _entityBatchesAppService.ApproveAsync(Id, updateInput).ConfigureAwait(false);
                break;
            case "start":
                await _entityBatchesAppService.StartAsync(Id, updateInput).ConfigureAwait(false);
                break;
            case "cancel":
                await _entityBatchesAppService.CancelAsync(Id, updateInputWithReason).ConfigureAwait(false);
                break;
            case "reject":
                await _entityBatchesAppService.RejectAsync(Id, updateInputWithReason).ConfigureAwait(false);
                break;
            // Any other action name gets a 400 that names the action, and the service is not
            // called.
            default:
                return BadRequest($"Unsupported entity action: {EntityAction}");
        }

        return NoContent();
    }

    /// <summary>
    /// Lower-case names of the actions that need a reason; they are compared with the lower-cased
    /// EntityAction.
    /// </summary>
    private static string[] ActionsRequiredReason = new []
    {
        "cancel",
        "reject"
    };
}

/// <summary>
/// Carries the loaded batch's concurrency stamp back to the service with the action. Here Reason is
/// only a hidden input, because the plain actions take no reason.
/// </summary>
public class EntityBatchActionViewModel : IHasConcurrencyStamp
{
    [HiddenInput]
    public string Reason { get; set; }

    [Required]
    [HiddenInput]
    public string ConcurrencyStamp { get; set; }
}

/// <summary>
/// The new keyword hides the base Reason, so its validation attributes apply only when the page
/// holds this type.
/// </summary>
public class EntityBatchActionViewModelWithReason : EntityBatchActionViewModel
{
    [Required]
    [StringLength(1024, MinimumLength = 5)]
    public new string Reason { get; set; }
}
