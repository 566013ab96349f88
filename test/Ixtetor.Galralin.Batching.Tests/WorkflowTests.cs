using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Batching.EntityBatches;
using Xunit;
using static Ixtetor.Galralin.Batching.EntityBatches.EntityBatchStatus;

namespace Ixtetor.Galralin.Batching.Tests;

public class WorkflowTests : IClassFixture<WebApplicationFactory<Program>>
{
    private static readonly string[] Operations = ["Update", "ClearData", "Submit", "Accept", "Approve", "Start", "Cancel", "Reject"];

    private readonly IEntityBatchesAppService _service;

    public WorkflowTests(WebApplicationFactory<Program> factory)
    {
        _service = factory.Services.GetRequiredService<IEntityBatchesAppService>();
    }

    private Task<EntityBatchDto> RunAsync(EntityBatchDto batch, string operation)
    {
        var input = new EntityBatchUpdateInputWithReason { ConcurrencyStamp = batch.ConcurrencyStamp, Reason = "A valid reason" };
        return operation switch
        {
            "Update" => _service.UpdateAsync(batch.Id, new EntityBatchUpdateDto { Name = "Batch", ConcurrencyStamp = batch.ConcurrencyStamp }),
            "ClearData" => _service.ClearDataAsync(batch.Id, input),
            "Submit" => _service.SubmitAsync(batch.Id, input),
            "Accept" => _service.AcceptAsync(batch.Id, input),
            "Approve" => _service.ApproveAsync(batch.Id, input),
            "Start" => _service.StartAsync(batch.Id, input),
            "Cancel" => _service.CancelAsync(batch.Id, input),
            _ => _service.RejectAsync(batch.Id, input)
        };
    }

    private async Task<EntityBatchDto> WalkAsync(string path)
    {
        var batch = await _service.CreateAsync("Product", new EntityBatchCreateInput { Name = "Batch" });
        foreach (var operation in path.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
        {
            batch = await RunAsync(batch, operation);
        }
        return batch;
    }

    [Theory]
    [InlineData("", New, "Update,Cancel")]
    [InlineData("Update", Changed, "Update,ClearData,Submit,Cancel")]
    [InlineData("Update,ClearData", New, "Update,Cancel")]
    [InlineData("Update,Submit", Submited, "Accept,Cancel,Reject")]
    [InlineData("Update,Submit,Accept", PendingApprove, "Approve,Cancel,Reject")]
    [InlineData("Update,Submit,Accept,Approve", Approved, "Start,Cancel")]
    [InlineData("Update,Submit,Accept,Approve,Start", Executting, "")]
    [InlineData("Update,Submit,Accept,Reject", Rejected, "Update,ClearData,Cancel")]
    [InlineData("Cancel", Withdrawed, "")]
    public async Task Each_status_allows_only_its_actions(string path, EntityBatchStatus status, string allowed)
    {
        var batch = await WalkAsync(path);
        var (version, stamp) = (batch.Version, batch.ConcurrencyStamp);
        Assert.Equal(status, batch.Status);
        Assert.Equal(allowed.Replace("Update", "").Trim(','), string.Join(",", (await _service.GetGrantedActionsAsync(batch.Id)).Items));

        foreach (var operation in Operations)
        {
            if (allowed.Split(',').Contains(operation))
            {
                var changed = await RunAsync(await WalkAsync(path), operation);
                Assert.Equal(version + 1, changed.Version);
            }
            else
            {
                await Assert.ThrowsAsync<UserFriendlyException>(() => RunAsync(batch, operation));
            }
        }
        var after = await _service.GetAsync(batch.Id);
        Assert.Equal((status, version, stamp), (after.Status, after.Version, after.ConcurrencyStamp));
    }
}
