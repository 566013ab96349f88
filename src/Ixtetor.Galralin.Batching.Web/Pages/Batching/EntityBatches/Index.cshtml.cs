/*
 * Page model for the entity batch list. OnGetAsync loads no data. The filter properties have no
 * binding attributes, so each request leaves them at their defaults.
 */
using System.Threading.Tasks;
using Ixtetor.Galralin.Batching.EntityBatches;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public class IndexModel : GalralinBatchingPageModel
    {
        public string EntityFilter { get; set; }
        public string NameFilter { get; set; }
        public EntityBatchStatus? StatusFilter { get; set; }

        protected IEntityBatchesAppService _entityBatchesAppService;

        public IndexModel(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
        }

        public virtual async Task OnGetAsync()
        {
            await Task.CompletedTask.ConfigureAwait(false);
        }
    }
}
