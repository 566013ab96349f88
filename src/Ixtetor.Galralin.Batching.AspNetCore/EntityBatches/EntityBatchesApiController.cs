using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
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
}
