/*
 * Empty marker type that names the GalralinBatching resource the batch service's localizer reads
 * from.
 */
using Ixtetor.Galralin.Localization;

namespace Ixtetor.Galralin.Batching.Localization;

[LocalizationResourceName("GalralinBatching")]
public class GalralinBatchingResource
{
}
