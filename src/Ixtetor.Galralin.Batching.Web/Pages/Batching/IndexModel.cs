/*
 * Page model for the batching index page; its GET handler does nothing, so the page renders from
 * its view alone.
 */
namespace Ixtetor.Galralin.Batching.Web.Pages.Batching;

public class IndexModel : GalralinBatchingPageModel
{
    public void OnGet()
    {

    }
}
