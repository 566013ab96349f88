/*
 * Declares the reads and changes of entity batches, each addressed by the batch's id except
 * creation and the list query. Creation, update, import, clearing and every status change return
 * the batch as an EntityBatchDto.
 */
using System;
using System.Threading.Tasks;
using Ixtetor.Galralin.Application.Dtos;

namespace Ixtetor.Galralin.Batching.EntityBatches;

/// <summary>
/// Each change is refused with a UserFriendlyException, and changes nothing, when its input is
/// invalid, its concurrency stamp is not the batch's, or the batch's status does not allow it.
/// </summary>
public interface IEntityBatchesAppService
{
    Task<EntityBatchDto> GetAsync(Guid id);

    Task<ListResultDto<EntityBatchDto>> GetListAsync(GetEntityBatchesInput input);

    Task<EntityBatchStateDto> GetStateAsync(Guid id);

    Task<EntityBatchRowsStateDto> GetRowsStateAsync(Guid id);

    Task<ListResultDto<EntityBatchChangeRecordDto>> GetChangeRecordsAsync(Guid id);

    Task<ListResultDto<string>> GetGrantedActionsAsync(Guid id);

    /// <summary>
    /// Creation is the only change keyed by an entity name instead of a batch id.
    /// </summary>
    Task<EntityBatchDto> CreateAsync(string entity, EntityBatchCreateInput input);

    Task<EntityBatchDto> UpdateAsync(Guid id, EntityBatchUpdateDto input);

    /// <summary>
    /// Import takes an input that carries a stream.
    /// </summary>
    Task<EntityBatchDto> ImportFromFileAsync(Guid id, EntityBatchCreateInputWithStream input);

    Task<EntityBatchDto> ClearDataAsync(Guid id, EntityBatchUpdateInput input);

    Task<EntityBatchDto> SubmitAsync(Guid id, EntityBatchUpdateInput input);

    Task<EntityBatchDto> AcceptAsync(Guid id, EntityBatchUpdateInput input);

    Task<EntityBatchDto> ApproveAsync(Guid id, EntityBatchUpdateInput input);

    Task<EntityBatchDto> StartAsync(Guid id, EntityBatchUpdateInput input);

    /// <summary>
    /// Cancel and reject take an input with a reason, unlike the other status changes.
    /// </summary>
    Task<EntityBatchDto> CancelAsync(Guid id, EntityBatchUpdateInputWithReason input);

    Task<EntityBatchDto> RejectAsync(Guid id, EntityBatchUpdateInputWithReason input);

    Task<DownloadTokenResultDto> GenerateDownloadTokenAsync(Guid id, GenerateDownloadTokenInput input);

    /// <summary>
    /// Takes a token string alongside the batch id.
    /// </summary>
    Task<EntityBatchFileDto> GetFileAsync(Guid id, string token);
}
