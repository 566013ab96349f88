/*
 * Runs a batch's lifecycle: create, edit, import rows from an Excel or CSV file, move the batch
 * through its workflow, and give out one-time template downloads. Every change goes through
 * ChangeAsync. ChangeAsync finds the batch and validates the input, then, under a lock on the
 * batch, compares the concurrency stamp and checks the status before applying the change and
 * recording it with AddChange. Workflow actions take their allowed and target statuses from the
 * Workflow table, and GetGrantedActionsAsync reads the same table, so the actions it lists are
 * exactly those that will be accepted. A download takes two calls: GenerateDownloadTokenAsync
 * stores a token, and GetFileAsync consumes it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Localization;
using MiniExcelLibs;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.Batching.Localization;
using Ixtetor.Galralin.Domain.Entities;
using static Ixtetor.Galralin.Batching.EntityBatches.EntityBatchStatus;

namespace Ixtetor.Galralin.Batching.EntityBatches;

/// <summary>
/// Keeps the batches in memory for the life of the process. Every change adds 1 to the version,
/// sets a new concurrency stamp and adds a change record.
/// </summary>
public class EntityBatchesAppService : IEntityBatchesAppService
{
    // Each workflow action, the statuses that allow it and the status it leads to.
    protected static readonly (string Action, EntityBatchStatus[] From, EntityBatchStatus To)[] Workflow =
    {
        ("ClearData", [Changed, Failed, Rejected], New),
        ("Submit", [Changed], Submited),
        ("Accept", [Submited], PendingApprove),
        ("Approve", [PendingApprove], Approved),
        ("Start", [Approved], Executting),
        ("Cancel", [New, Changed, Failed, Rejected, Submited, PendingApprove, Approved], Withdrawed),
        ("Reject", [Submited, PendingApprove], Rejected)
    };

    // The statuses in which the batch can be edited and its rows imported.
    protected static readonly EntityBatchStatus[] Editable = [New, Changed, Failed, Rejected];

    protected IHttpContextAccessor _httpContextAccessor;
    protected IStringLocalizer<GalralinBatchingResource> L;
    /// <summary>
    /// Keyed by batch id. Only CreateAsync adds entries, and nothing in this class removes them.
    /// </summary>
    private readonly ConcurrentDictionary<Guid, EntityBatch> _batches = new();
    /// <summary>
    /// Each token maps to its batch id, the requested file options and a UTC expiry. GetFileAsync
    /// removes the token when it is presented for its own batch.
    /// </summary>
    private readonly ConcurrentDictionary<string, (Guid Id, GenerateDownloadTokenInput Input, DateTime Expires)> _downloadTokens = new();

    public EntityBatchesAppService(IHttpContextAccessor httpContextAccessor, IStringLocalizer<GalralinBatchingResource> localizer)
    {
        _httpContextAccessor = httpContextAccessor;
        L = localizer;
    }

    /// <summary>
    /// The DTO returned is the stored instance itself, not a copy, so later changes show through
    /// it. An unknown id throws EntityBatchNotFound.
    /// </summary>
    public virtual Task<EntityBatchDto> GetAsync(Guid id) => Task.FromResult(Find(id).Dto);

    /// <summary>
    /// All filters must match; newest batches come first. For example, Name "ord" matches "Orders".
    /// </summary>
    public virtual Task<ListResultDto<EntityBatchDto>> GetListAsync(GetEntityBatchesInput input) =>
        Task.FromResult(new ListResultDto<EntityBatchDto>
        {
            Items = _batches.Values.Select(b => b.Dto)
                .Where(b => Contains(b.Entity, input.Entity) && Contains(b.Name, input.Name) && (input.Status == null || b.Status == input.Status))
                .OrderByDescending(b => b.CreationTime).ToList()
        });

    public virtual Task<EntityBatchStateDto> GetStateAsync(Guid id)
    {
        var status = Find(id).Dto.Status;
        // No Workflow entry lists Executting among its From statuses, so once started a batch
        // keeps this status and the timer stays on.
        return Task.FromResult(new EntityBatchStateDto { Id = id, Status = status, RefreshTimerEnabled = status == Executting });
    }

    public virtual Task<EntityBatchRowsStateDto> GetRowsStateAsync(Guid id)
    {
        // Rows are grouped by their first value. Every imported row has at least one value,
        // because each row has as many values as the file has columns.
        var rows = Find(id).Rows;
        return Task.FromResult(new EntityBatchRowsStateDto
        {
            TotalCount = rows.Count,
            RowTypeCounts = rows.GroupBy(row => row[0]).ToDictionary(rowType => rowType.Key, rowType => rowType.Count())
        });
    }

    public virtual Task<ListResultDto<EntityBatchChangeRecordDto>> GetChangeRecordsAsync(Guid id) =>
        Task.FromResult(new ListResultDto<EntityBatchChangeRecordDto> { Items = Find(id).ChangeRecords.ToList() });

    public virtual Task<ListResultDto<string>> GetGrantedActionsAsync(Guid id)
    {
        var status = Find(id).Dto.Status;
        // The actions whose From list holds the current status, in table order. For example,
        // Submited gives Accept, Cancel and Reject, while Executting and Withdrawed give an empty
        // list.
        return Task.FromResult(new ListResultDto<string> { Items = Workflow.Where(w => w.From.Contains(status)).Select(w => w.Action).ToList() });
    }

    public virtual Task<EntityBatchDto> CreateAsync(string entity, EntityBatchCreateInput input)
    {
        // A missing Name throws here, before anything is stored.
        Validate(input);
        var batch = new EntityBatch(new EntityBatchDto
        {
            Id = Guid.NewGuid(),
            Entity = entity,
            Name = input.Name,
            Description = input.Description,
            ExtraProperties = new(input.ExtraProperties),
            CreationTime = DateTime.Now,
            RowTypes = new()
        });
        // Version goes from 0 to 1, the first stamp is set and the first change record (status
        // New) is added before the batch becomes visible.
        AddChange(batch, New, null);
        // The batch is stored only once it is complete, so other calls never see a half-built
        // batch.
        _batches[batch.Dto.Id] = batch;
        return Task.FromResult(batch.Dto);
    }

    /// <summary>
    /// Allowed in the Editable statuses. Any accepted edit sets Changed, even from New or Failed,
    /// which also makes the batch submittable.
    /// </summary>
    public virtual Task<EntityBatchDto> UpdateAsync(Guid id, EntityBatchUpdateDto input) =>
        ChangeAsync(id, input, Editable, batch =>
        {
            (batch.Dto.Name, batch.Dto.Description, batch.Dto.ExtraProperties) = (input.Name, input.Description, new(input.ExtraProperties));
            return Changed;
        });

    // The file's first row is its header; each further row is a row of the batch.
    public virtual async Task<EntityBatchDto> ImportFromFileAsync(Guid id, EntityBatchCreateInputWithStream input)
    {
        List<List<string>> table;
        try
        {
            // The upload is copied whole into memory and rewound to position 0 so the reader
            // starts at the beginning.
            var file = new MemoryStream();
            await input.Stream.CopyToAsync(file).ConfigureAwait(false);
            file.Position = 0;
            // Each row comes back as a dictionary; only its values are kept, nulls become "", and
            // rows whose values are all empty are dropped.
            table = file.Query(excelType: ToExcelType(input.FileType))
                .Select(row => ((IDictionary<string, object>)row).Values.Select(value => value?.ToString() ?? "").ToList())
                .Where(row => row.Any(value => value != ""))
                .ToList();
        }
        catch (Exception)
        {
            // Any failure while reading, including a null stream when no file was sent, becomes
            // the localized InvalidFile error. ChangeAsync has not run yet, so the batch is
            // untouched.
            throw new UserFriendlyException(L["InvalidFile"]);
        }
        // The status and the allowed states are checked only after the file is parsed, so a batch
        // in a status that is not editable is refused at that point. The import input has no
        // stamp, so no stamp check applies.
        return await ChangeAsync(id, input, Editable, batch =>
        {
            // An empty file leaves no columns. A file with only a header row keeps that header as
            // Columns but has zero rows and so ends Failed, which is still editable.
            batch.Columns = table.FirstOrDefault() ?? new();
            batch.SetRows(table.Skip(1).ToList());
            return batch.Rows.Count == 0 ? Failed : Changed;
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Rows and RowTypes are emptied but Columns are kept, so a later template still uses the last
    /// imported header.
    /// </summary>
    public virtual Task<EntityBatchDto> ClearDataAsync(Guid id, EntityBatchUpdateInput input) => RunActionAsync(id, "ClearData", input, null, batch => batch.SetRows(new()));

    public virtual Task<EntityBatchDto> SubmitAsync(Guid id, EntityBatchUpdateInput input) => RunActionAsync(id, "Submit", input);

    public virtual Task<EntityBatchDto> AcceptAsync(Guid id, EntityBatchUpdateInput input) => RunActionAsync(id, "Accept", input);

    public virtual Task<EntityBatchDto> ApproveAsync(Guid id, EntityBatchUpdateInput input) => RunActionAsync(id, "Approve", input);

    public virtual Task<EntityBatchDto> StartAsync(Guid id, EntityBatchUpdateInput input) => RunActionAsync(id, "Start", input);

    /// <summary>
    /// The reason is validated (5 to 1024 characters) and stored in the new change record.
    /// </summary>
    public virtual Task<EntityBatchDto> CancelAsync(Guid id, EntityBatchUpdateInputWithReason input) => RunActionAsync(id, "Cancel", input, input.Reason);

    public virtual Task<EntityBatchDto> RejectAsync(Guid id, EntityBatchUpdateInputWithReason input) => RunActionAsync(id, "Reject", input, input.Reason);

    public virtual Task<DownloadTokenResultDto> GenerateDownloadTokenAsync(Guid id, GenerateDownloadTokenInput input)
    {
        // Called only to throw for an unknown id; a token can be made in any status.
        Find(id);
        // "N" gives 32 hex digits without hyphens.
        var token = Guid.NewGuid().ToString("N");
        _downloadTokens[token] = (id, input, DateTime.UtcNow.AddMinutes(5));
        return Task.FromResult(new DownloadTokenResultDto { Token = token });
    }

    // The template: the batch's columns as header (RowType when it has none), and its rows when the
    // token asked for a sample. A token works once, for its own batch.
    public virtual Task<EntityBatchFileDto> GetFileAsync(Guid id, string token)
    {
        // The id is compared before TryRemove, so a token presented for another batch is not
        // consumed. TryRemove succeeds for only one of two concurrent requests, so a token serves
        // one download. The expiry is checked after removal, so an expired token is removed too.
        if (token == null || !_downloadTokens.TryGetValue(token, out var download) || download.Id != id
            || !_downloadTokens.TryRemove(token, out _) || download.Expires < DateTime.UtcNow)
        {
            throw new UserFriendlyException(L["InvalidDownloadToken"]);
        }
        var batch = Find(id);
        // With no imported header, the template has one column named RowType.
        var columns = batch.Columns.Count > 0 ? batch.Columns : ["RowType"];
        // The header goes first. Each row becomes a dictionary keyed "0", "1", … of the header's
        // width, so shorter rows are padded with "" and longer ones are cut. For example, columns
        // [RowType, Qty] and row [A] give {"0": "A", "1": ""}.
        var rows = (download.Input.WithSample ? batch.Rows : []).Prepend(columns)
            .Select(row => Enumerable.Range(0, columns.Count).ToDictionary(i => i.ToString(), i => (object)(i < row.Count ? row[i] : "")));
        var file = new MemoryStream();
        // printHeader is false because the keys are only positions; the header is already the
        // first row.
        file.SaveAs(rows, printHeader: false, excelType: ToExcelType(download.Input.FileType));
        // For example, a batch named Orders and the xlsx type give "Orders.xlsx".
        return Task.FromResult(new EntityBatchFileDto { FileName = $"{batch.Dto.Name}.{download.Input.FileType}", Content = file.ToArray() });
    }

    protected virtual Task<EntityBatchDto> RunActionAsync(Guid id, string action, IHasConcurrencyStamp input, string reason = null, Action<EntityBatch> change = null)
    {
        // Single throws if the action name is not exactly one Workflow entry.
        var (_, from, to) = Workflow.Single(w => w.Action == action);
        return ChangeAsync(id, input, from, batch =>
        {
            // The extra change runs inside the lock, after the checks pass and before the new
            // status is recorded.
            change?.Invoke(batch);
            return to;
        }, reason);
    }

    // The input, its stamp (where it has one) and the status are checked before the change runs, so
    // a refused change leaves the batch as it was.
    protected virtual Task<EntityBatchDto> ChangeAsync(Guid id, object input, EntityBatchStatus[] allowedFrom, Func<EntityBatch, EntityBatchStatus> change, string reason = null)
    {
        // An unknown id or invalid input throws before the lock is taken.
        var batch = Find(id);
        Validate(input);
        // Changes to one batch run one at a time while other batches proceed; the read methods
        // take no lock.
        lock (batch)
        {
            // Inputs without a stamp skip this check. A null stamp is refused, because every
            // stored batch has a stamp from creation on.
            if (input is IHasConcurrencyStamp stamped && stamped.ConcurrencyStamp != batch.Dto.ConcurrencyStamp)
            {
                throw new UserFriendlyException(L["EntityBatchChangedMeanwhile"]);
            }
            if (!allowedFrom.Contains(batch.Dto.Status))
            {
                // The current status's numeric value selects its localized name for the message.
                throw new UserFriendlyException(L["ActionNotAllowedInStatus", L[$"Enum:EntityBatchStatus.{(int)batch.Dto.Status}"]]);
            }
            // The change runs first and its returned status is then recorded along with the
            // reason.
            AddChange(batch, change(batch), reason);
            return Task.FromResult(batch.Dto);
        }
    }

    protected virtual void AddChange(EntityBatch batch, EntityBatchStatus status, string reason)
    {
        // For example, version 3 becomes 4 with a fresh stamp, so a caller still holding the old
        // stamp is refused next time.
        var dto = batch.Dto;
        (dto.Status, dto.Version, dto.ConcurrencyStamp) = (status, dto.Version + 1, Guid.NewGuid().ToString("N"));
        // UserName is null outside a request or for an identity without a name.
        batch.ChangeRecords.Add(new EntityBatchChangeRecordDto
        {
            EntityBatchVersion = dto.Version,
            NewStatus = status,
            CreationTime = DateTime.Now,
            UserName = _httpContextAccessor.HttpContext?.User.Identity?.Name,
            Reason = reason
        });
    }

    protected virtual void Validate(object input)
    {
        var errors = new List<ValidationResult>();
        // validateAllProperties makes StringLength and similar attributes count, not only
        // Required. All error messages are joined with spaces into one error.
        if (!Validator.TryValidateObject(input, new ValidationContext(input), errors, validateAllProperties: true))
        {
            throw new UserFriendlyException(string.Join(" ", errors.Select(error => error.ErrorMessage)));
        }
    }

    /// <summary>
    /// Used by every method that takes an id, so an unknown id always gives EntityBatchNotFound.
    /// </summary>
    protected virtual EntityBatch Find(Guid id) =>
        _batches.TryGetValue(id, out var batch) ? batch : throw new UserFriendlyException(L["EntityBatchNotFound"]);

    /// <summary>
    /// An empty filter matches everything; a null value matches only an empty filter.
    /// </summary>
    private static bool Contains(string value, string filter) =>
        string.IsNullOrEmpty(filter) || value?.Contains(filter, StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>
    /// Every file type other than xlsx is read and written as CSV.
    /// </summary>
    protected static ExcelType ToExcelType(GalralinBatchingFileType fileType) =>
        fileType == GalralinBatchingFileType.xlsx ? ExcelType.XLSX : ExcelType.CSV;

    // A batch, with the header of its last imported file, its rows (each row's first value is its
    // row type) and its change records.
    protected class EntityBatch(EntityBatchDto dto)
    {
        /// <summary>
        /// Returns the constructor's DTO, the same instance every time.
        /// </summary>
        public EntityBatchDto Dto => dto;
        public List<string> Columns { get; set; } = new();
        /// <summary>
        /// Only SetRows can replace Rows, which keeps RowTypes in step with them.
        /// </summary>
        public List<List<string>> Rows { get; private set; } = new();
        public List<EntityBatchChangeRecordDto> ChangeRecords { get; } = new();

        public void SetRows(List<List<string>> rows)
        {
            Rows = rows;
            // Takes each row's first value, so every row must have at least one. For example, rows
            // typed A, B, A give [A, B].
            dto.RowTypes = rows.Select(row => row[0]).Distinct().ToList();
        }
    }
}
