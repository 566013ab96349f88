namespace Ixtetor.Galralin.Batching.EntityBatches;

/// <summary>
/// The values are the localization keys' numbers, Enum:EntityBatchStatus.0 to .15.
/// </summary>
public enum EntityBatchStatus
{
    New,
    Changed,
    Failed,
    UnLocked,
    Submited,
    PendingApprove,
    Approved,
    Effective,
    Executting,
    Completed,
    Inactive,
    Rejected,
    Withdrawed,
    Success,
    Manual,
    Falied
}

public enum GalralinBatchingFileType
{
    csv,
    xlsx
}
