/*
 * One part of the batch details page model. It binds the batch Id from the request, including on
 * GET. OnGetAsync then replaces the placeholder StateDto with the batch state loaded from the app
 * service.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Ixtetor.Galralin.Batching.EntityBatches;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public partial class DetailsModel : GalralinBatchingPageModel
    {
        [HiddenInput]
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }

        public EntityBatchStateDto StateDto { get; set; }

        protected IEntityBatchesAppService _entityBatchesAppService;

        public DetailsModel(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
            // The empty DTO gives the page a non-null StateDto until OnGetAsync assigns the loaded
            // state.
            StateDto = new EntityBatchStateDto();
        }

        public virtual async Task OnGetAsync()
        {
            StateDto = await _entityBatchesAppService.GetStateAsync(Id).ConfigureAwait(false);
        }
    }
}
