/*
 * Backs the import-from-file modal. GET picks the accepted file extensions from the bound
 * FileType, then loads the batch to fill the row-type list and the form model. The
 * GenerateDownloadToken POST handler maps the form into GenerateDownloadTokenInput and adds the
 * bound FileType. It then asks the app service for a token for that batch and returns the result
 * as JSON. If the model state is invalid, it re-renders the page instead.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Json;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public class ImportFromFileModalModel : GalralinBatchingPageModel
    {
        [HiddenInput]
        [BindProperty(SupportsGet = true)]
        public Guid Id { get; set; }
        [BindProperty(SupportsGet = true)]
        public GalralinBatchingFileType FileType { get; set; }
        public string AllowedFileType { get; set; }

        [BindProperty]
        public EntityBatchImportFromFileViewModel EntityBatch { get; set; }
        public List<string> RowTypes { get; set; } = new List<string>();

        protected IEntityBatchesAppService _entityBatchesAppService;

        public ImportFromFileModalModel(IEntityBatchesAppService entityBatchesAppService)
        {
            _entityBatchesAppService = entityBatchesAppService;
            EntityBatch = new EntityBatchImportFromFileViewModel();
        }

        public virtual async Task OnGetAsync()
        {
            // Only xlsx gets ".xlsx, .xls". Every other FileType value, such as csv, falls through
            // to ".csv".
            AllowedFileType = FileType == GalralinBatchingFileType.xlsx ? ".xlsx, .xls" : ".csv";

            var dto = await _entityBatchesAppService.GetAsync(Id).ConfigureAwait(false);
            // A null RowTypes from the service becomes an empty list, so the view can always
            // enumerate it.
            RowTypes = dto.RowTypes ?? new List<string>();
            EntityBatch = ObjectMapper.Map<EntityBatchDto, EntityBatchImportFromFileViewModel>(dto);
        }

        /// <summary>
        /// Razor Pages runs this handler for a POST whose handler name is GenerateDownloadToken.
        /// </summary>
        public virtual async Task<IActionResult> OnPostGenerateDownloadTokenAsync()
        {
            if (!ModelState.IsValid) {
                return Page();
            }
            var input = ObjectMapper.Map<EntityBatchImportFromFileViewModel, GenerateDownloadTokenInput>(EntityBatch);
            // FileType is bound outside the form model, so it is set after mapping and replaces
            // whatever the mapping left in that property.
            input.FileType = FileType;
            var dto = await _entityBatchesAppService.GenerateDownloadTokenAsync(Id, input).ConfigureAwait(false);
            // The JSON serializer is resolved lazily, only when a token is actually returned.
            return Content(LazyServiceProvider.GetRequiredService<IJsonSerializer>().Serialize(dto, true, false), "application/json");
        }
    }
}
