/*
 * Holds optional component types for a viewer and a designer; both are null unless they are set.
 */
using System;

namespace Ixtetor.Galralin.Batching.Web;

public class GalralinBatchingWebOptions
{
    public Type? ViewerComponentType { get; set; }

    public Type? DesignerComponentType { get; set; }
}
