/*
 * Backs a modal that creates a batch. GET starts from an empty view model. POST sends the entity
 * name together with the mapped create input to the app service, then returns the new batch's
 * details path as plain text.
 */
using Microsoft.AspNetCore.Mvc;
using System;
using System.Threading.Tasks;
using Ixtetor.Galralin.Batching.EntityBatches;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches;

public class CreateModalModel : GalralinBatchingPageModel
{
    protected IEntityBatchesAppService _entityBatchesAppService;

    [BindProperty]
    public EntityBatchCreateViewModel EntityBatch { get; set; }

    public CreateModalModel(IEntityBatchesAppService entityBatchesAppService)
    {
        _entityBatchesAppService = entityBatchesAppService;
        EntityBatch = new EntityBatchCreateViewModel();
    }

    public virtual async Task OnGetAsync()
    {
        EntityBatch = new EntityBatchCreateViewModel();

        await Task.CompletedTask.ConfigureAwait(false);
    }

    public virtual async Task<IActionResult> OnPostAsync()
    {
        // Entity is passed as its own argument, and the mapped input carries the inherited create
        // fields.
        var createOutput = await _entityBatchesAppService.CreateAsync(
            EntityBatch.Entity,
            ObjectMapper.Map<EntityBatchCreateViewModel, EntityBatchCreateInput>(EntityBatch)
        ).ConfigureAwait(false);

        // The returned path is relative, for example EntityBatches/Details/ followed by the id the
        // service returned.
        return Content($"EntityBatches/Details/{createOutput.Id}");
    }
}

public class EntityBatchCreateViewModel : EntityBatchCreateInput
{
    public string Entity { get; set; }
}
