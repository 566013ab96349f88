/*
 * Data shapes that the batch service and its HTTP API exchange. They cover a batch with its
 * status, version and concurrency stamp, and the inputs that create, edit, import or move a batch
 * through its workflow. They also cover the results for download tokens, template files, change
 * records and row-type counts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Domain.Entities;
using Ixtetor.Galralin.ObjectExtending;

namespace Ixtetor.Galralin.Batching.EntityBatches;

/// <summary>
/// Version and ConcurrencyStamp change on every accepted change. Inputs that carry
/// IHasConcurrencyStamp must send the current stamp back, or the change is refused.
/// </summary>
public class EntityBatchDto : ExtensibleEntityDto<Guid>, IHasConcurrencyStamp
{
    public string Entity { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public EntityBatchStatus Status { get; set; }
    public int Version { get; set; }
    public DateTime CreationTime { get; set; }
    /// <summary>
    /// The distinct first values of the rows, in order of first appearance, recomputed on every
    /// import or clear.
    /// </summary>
    public List<string> RowTypes { get; set; }
    public string ConcurrencyStamp { get; set; }
}

public class EntityBatchStateDto
{
    public Guid Id { get; set; }
    public EntityBatchStatus Status { get; set; }
    /// <summary>
    /// True only while Status is Executting.
    /// </summary>
    public bool RefreshTimerEnabled { get; set; }
}

public class EntityBatchCreateInput : ExtensibleObject
{
    [Required]
    public string Name { get; set; }
    public string Description { get; set; }
}

public class EntityBatchUpdateDto : ExtensibleObject, IHasConcurrencyStamp
{
    [Required]
    public string Name { get; set; }
    public string Description { get; set; }
    public string ConcurrencyStamp { get; set; }
}

/// <summary>
/// Carries only the stamp; workflow actions that need no other data take it.
/// </summary>
public class EntityBatchUpdateInput : IHasConcurrencyStamp
{
    public string ConcurrencyStamp { get; set; }
}

public class EntityBatchUpdateInputWithReason : EntityBatchUpdateInput
{
    /// <summary>
    /// The length is 5 to 1024 characters, checked by validation before the change runs. Cancel and
    /// Reject store the reason in the change record.
    /// </summary>
    [Required]
    [StringLength(1024, MinimumLength = 5)]
    public string Reason { get; set; }
}

public class EntityBatchCreateDto
{
    public GalralinBatchingFileType FileType { get; set; }
}

public class EntityBatchCreateInputWithStream : EntityBatchCreateDto
{
    /// <summary>
    /// The import copies the whole stream into memory before parsing it.
    /// </summary>
    public Stream Stream { get; set; }
}

public class GenerateDownloadTokenInput : ExtensibleObject
{
    public bool WithSample { get; set; }
    public GalralinBatchingFileType FileType { get; set; }
}

public class DownloadTokenResultDto
{
    /// <summary>
    /// Valid for five minutes and for one download, only for the batch it was generated for.
    /// </summary>
    public string Token { get; set; }
}

public class EntityBatchFileDto
{
    public string FileName { get; set; }
    public byte[] Content { get; set; }
}

public class EntityBatchChangeRecordDto
{
    public int EntityBatchVersion { get; set; }
    public EntityBatchStatus NewStatus { get; set; }
    public DateTime CreationTime { get; set; }
    public string UserName { get; set; }
    public string Reason { get; set; }
}

public class EntityBatchRowsStateDto
{
    public int TotalCount { get; set; }

    /// <summary>
    /// Keys are row types and values are counts, e.g. rows typed A, A, B give {A: 2, B: 1}.
    /// </summary>
    public Dictionary<string, int> RowTypeCounts { get; set; } = new();
}

public class GetEntityBatchesInput
{
    public string Entity { get; set; }
    public string Name { get; set; }
    /// <summary>
    /// A null or empty Entity or Name matches every batch; otherwise it is a case-insensitive
    /// substring match. A null Status matches any status.
    /// </summary>
    public EntityBatchStatus? Status { get; set; }
}
