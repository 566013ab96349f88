/*
 * Holds one setting for batching input forms, a grid column size that defaults to Is4.
 */
using Ixtetor.Galralin.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Grid;

namespace Ixtetor.Galralin.Batching.Web;

public class GalralinBatchingDefaultInputOptions
{
    public ColumnSize ColumnSize { get; set; } = ColumnSize.Is4;
}
