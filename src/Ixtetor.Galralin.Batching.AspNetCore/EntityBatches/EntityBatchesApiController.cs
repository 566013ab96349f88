/*
 * Exposes the batch service's list, template download and file import over HTTP under
 * api/batching/entity-batches, passing each call straight to IEntityBatchesAppService. Every
 * action requires the EntityBatches permission except the download, which allows anonymous
 * callers.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Ixtetor.Galralin.Application.Dtos;
using Ixtetor.Galralin.AspNetCore.Mvc;
using Ixtetor.Galralin.Batching.Permissions;

namespace Ixtetor.Galralin.Batching.EntityBatches;

[Route("api/batching/entity-batches")]
[Authorize(GalralinBatchingPermissions.EntityBatches)]
public class EntityBatchesApiController : GalralinController
{
    protected IEntityBatchesAppService _entityBatchesAppService;

    public EntityBatchesApiController(IEntityBatchesAppService entityBatchesAppService)
    {
        _entityBatchesAppService = entityBatchesAppService;
    }

    [HttpGet]
    public virtual Task<ListResultDto<EntityBatchDto>> GetListAsync([FromQuery] GetEntityBatchesInput input)
    {
        return _entityBatchesAppService.GetListAsync(input);
    }

    /// <summary>
    /// The token is this download's check.
    /// </summary>
    [HttpGet("{id}/file"), AllowAnonymous]
    public virtual async Task<IActionResult> GetFileAsync(Guid id, string token)
    {
        // A missing, expired, used or mismatched token throws before any file is built.
        var file = await _entityBatchesAppService.GetFileAsync(id, token).ConfigureAwait(false);
        // The octet-stream type with a file name makes the browser save the file rather than show
        // it.
        return File(file.Content, "application/octet-stream", file.FileName);
    }

    [HttpPost("{id}/import")]
    public virtual Task<EntityBatchDto> ImportFromFileAsync(Guid id, EntityBatchCreateDto input, IFormFile file)
    {
        // With no uploaded file the stream is null; the service turns the resulting failure into
        // its InvalidFile error.
        return _entityBatchesAppService.ImportFromFileAsync(id, new EntityBatchCreateInputWithStream { FileType = input.FileType, Stream = file?.OpenReadStream() });
    }
}
