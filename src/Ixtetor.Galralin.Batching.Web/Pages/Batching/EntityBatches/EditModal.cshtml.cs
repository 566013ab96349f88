/*
 * Backs the edit modal for one entity batch. GET loads the batch by the bound Id, keeps the DTO,
 * and maps it into the EntityBatch form model. POST maps the posted form to an update DTO, sends
 * it with the same Id to the app service, and returns 204 No Content.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Ixtetor.Galralin.Batching.EntityBatches;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public class EditModalModel : GalralinBatchingPageModel
    {
        [HiddenInput]
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }

        [BindProperty]
        public EntityBatchUpdateViewModel EntityBatch { get; set; }
        public EntityBatchDto Dto { get; set; }

        protected IEntityBatchesAppService _entityBatchesAppService;

        public EditModalModel(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
            // Both models start non-null so the page can render even if OnGetAsync has not filled
            // them.
            EntityBatch = new EntityBatchUpdateViewModel();
            Dto = new EntityBatchDto();
        }

        public virtual async Task OnGetAsync()
        {
            Dto = await _entityBatchesAppService.GetAsync(Id).ConfigureAwait(false);
            EntityBatch = ObjectMapper.Map<EntityBatchDto, EntityBatchUpdateViewModel>(Dto);
        }

        public virtual async Task<NoContentResult> OnPostAsync()
        {
            // Id is bound separately from the form model and names the batch to update. The
            // mapping turns the view model back into the DTO type that the service accepts.
            await _entityBatchesAppService.UpdateAsync(Id, ObjectMapper.Map<EntityBatchUpdateViewModel, EntityBatchUpdateDto>(EntityBatch)).ConfigureAwait(false);
            return NoContent();
        }
    }
}
