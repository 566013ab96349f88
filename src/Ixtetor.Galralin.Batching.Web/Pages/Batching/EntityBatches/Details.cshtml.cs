using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Card;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bundling.TagHelpers;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Grid;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Button;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.RazorPages;
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Theme.Shared.Pages.Shared.Components.GalralinPageToolbar;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchActions;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchDetails;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchStats;
using Ixtetor.Galralin.Batching.Web.Pages.Batching.Components.EntityBatchChangeLog;
using Ixtetor.Galralin.Batching.Localization;
using Ixtetor.Galralin.Localization;

namespace Ixtetor.Galralin.Batching.Web.Pages.Batching.EntityBatches;

public partial class DetailsModel : GalralinBatchingPageModel
{
}
