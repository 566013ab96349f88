/*
 * Base class for the batching page models, so that their localization and object mapping use the
 * batching resource and this web module's AutoMapper maps.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.RazorPages;
using Ixtetor.Galralin.Batching.Localization;

namespace Ixtetor.Galralin.Batching.Web.Pages;

//Inherit from this page for your page models.
public abstract class GalralinBatchingPageModel : GalralinPageModel
{
    protected GalralinBatchingPageModel()
    {
        LocalizationResourceType = typeof(GalralinBatchingResource);
        // ObjectMapper resolves the maps registered for GalralinBatchingWebModule, such as those
        // in the web profile.
        ObjectMapperContext = typeof(GalralinBatchingWebModule);
    }
}
