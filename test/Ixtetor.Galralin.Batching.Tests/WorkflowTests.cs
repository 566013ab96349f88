/*
 * Checks the entity batch state machine by calling IEntityBatchesAppService directly, without
 * HTTP. Each case walks a new batch along a comma-separated path of operations. It then checks the
 * batch's status and the granted actions the service reports. It also checks that each allowed
 * operation raises the version by one and that every other operation throws UserFriendlyException.
 * Allowed operations run on fresh batches walked along the same path. Refused ones run on the
 * walked batch itself, which must keep its status, version and stamp.
 */
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Ixtetor.Galralin.Batching.EntityBatches;
using Xunit;
using static Ixtetor.Galralin.Batching.EntityBatches.EntityBatchStatus;

namespace Ixtetor.Galralin.Batching.Tests;

public class WorkflowTests : IClassFixture<WebApplicationFactory<Program>>
{
    /// <summary>
    /// Every operation here is tried in each status. Each name must match a method on
    /// IEntityBatchesAppService named with an Async suffix.
    /// </summary>
    private static readonly string[] Operations = ["Update", "ClearData", "Submit", "Accept", "Approve", "Start", "Cancel", "Reject"];

    /// <summary>
    /// Resolved once per test instance from the factory's root services.
    /// </summary>
    private readonly IEntityBatchesAppService _service;

    public WorkflowTests(WebApplicationFactory<Program> factory)
    {
        _service = factory.Services.GetRequiredService<IEntityBatchesAppService>();
    }

    // Runs the service method of that name, as the ActionModal and EditModal pages call it.
    private Task<EntityBatchDto> RunAsync(EntityBatchDto batch, string operation) =>
        (Task<EntityBatchDto>)typeof(IEntityBatchesAppService).GetMethod(operation + "Async")!.Invoke(_service, BindingFlags.DoNotWrapExceptions, null,
            [batch.Id, operation == "Update"
                ? new EntityBatchUpdateDto { Name = "Batch", ConcurrencyStamp = batch.ConcurrencyStamp }
                : new EntityBatchUpdateInputWithReason { ConcurrencyStamp = batch.ConcurrencyStamp, Reason = "A valid reason" }], null)!;

    /// <summary>
    /// Every call creates a new batch, so walks never share state. An empty path returns the batch
    /// just created.
    /// </summary>
    private async Task<EntityBatchDto> WalkAsync(string path)
    {
        var batch = await _service.CreateAsync("Product", new EntityBatchCreateInput { Name = "Batch" });
        foreach (var operation in path.Split(',', System.StringSplitOptions.RemoveEmptyEntries))
        {
            batch = await RunAsync(batch, operation);
        }
        return batch;
    }

    /// <summary>
    /// Each row gives a path, the status it must reach and the operations then allowed, Update
    /// included.
    /// </summary>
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
        // Update is not among the granted actions, so it is cut out and the leftover comma
        // trimmed. For example, "Update,ClearData,Submit,Cancel" becomes
        // ",ClearData,Submit,Cancel" and then "ClearData,Submit,Cancel". The reported order must
        // match as well.
        Assert.Equal(allowed.Replace("Update", "").Trim(','), string.Join(",", (await _service.GetGrantedActionsAsync(batch.Id)).Items));

        foreach (var operation in Operations)
        {
            if (allowed.Split(',').Contains(operation))
            {
                // Runs on a fresh batch walked the same way, so the batch under test is not moved
                // on.
                var changed = await RunAsync(await WalkAsync(path), operation);
                Assert.Equal(version + 1, changed.Version);
            }
            else
            {
                // Refused operations use the batch under test, with its current stamp.
                await Assert.ThrowsAsync<UserFriendlyException>(() => RunAsync(batch, operation));
            }
        }
        // The refusals must have left the stored batch exactly as it was.
        var after = await _service.GetAsync(batch.Id);
        Assert.Equal((status, version, stamp), (after.Status, after.Version, after.ConcurrencyStamp));
    }
}
