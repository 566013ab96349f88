/*
 * Edit-modal form model. It adds nothing to EntityBatchUpdateDto, so the view model and the DTO
 * share exactly the same members.
 */
using Ixtetor.Galralin.Batching.EntityBatches;
using Ixtetor.Galralin.ObjectExtending;
using Ixtetor.Galralin.Batching.Localization;
using Microsoft.AspNetCore.Mvc.Localization;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches
{
    public class EntityBatchUpdateViewModel : EntityBatchUpdateDto
    {
    }
}
