/*
 * Registers the AutoMapper maps the batching pages use. Batch DTOs fill the import, edit and
 * action view models, and those view models map back to the create, update and download-token
 * inputs that the app service takes. Members marked Ignore are left unmapped, so they are not
 * copied from the source.
 */
using AutoMapper;
using Ixtetor.Galralin.AutoMapper;
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches;

namespace Ixtetor.Galralin.Batching.Web;

public class GalralinBatchingWebAutoMapperProfile : Profile
{
    public GalralinBatchingWebAutoMapperProfile()
    {
        //Define your AutoMapper configuration here for the Web project.
        CreateMap<EntityBatchDto, EntityBatchImportFromFileViewModel>();

        CreateMap<EntityBatchCreateViewModel, EntityBatchCreateInput>();

        CreateMap<EntityBatchDto, EntityBatchUpdateViewModel>();

        CreateMap<EntityBatchUpdateViewModel, EntityBatchUpdateDto>();

        // Reason is ignored, so a batch loaded from the service never fills it in; the value comes
        // from the form instead.
        CreateMap<EntityBatchDto, EntityBatchActionViewModel>()
            .Ignore(x => x.Reason);

        CreateMap<EntityBatchDto, EntityBatchActionViewModelWithReason>()
            .Ignore(x => x.Reason);

        CreateMap<EntityBatchActionViewModel, EntityBatchUpdateInput>();

        CreateMap<EntityBatchActionViewModel, EntityBatchUpdateInputWithReason>();

        // WithSample and FileType are ignored, so the token input keeps its own values for them
        // rather than taking them from the view model.
        CreateMap<EntityBatchImportFromFileViewModel, GenerateDownloadTokenInput>()
            .Ignore(x => x.WithSample)
            .Ignore(x => x.FileType);
    }
}
