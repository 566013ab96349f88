/*
 * Exercises the batching web module end to end over HTTP, against an in-memory host built from
 * Program. One host and one client are shared by all tests of the class. Each test creates its own
 * batches through the create modal, then reads pages, API JSON and widget HTML and checks status
 * codes and text. Modal posts go through PostModalAsync, which replays the fields the page
 * rendered, hidden ones such as the concurrency stamp included, so a test names only the fields it
 * changes. Because the host is shared, each test gives its batches names of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using MiniExcelLibs;
using Xunit;

namespace Ixtetor.Galralin.Batching.Tests;

public class EntityBatchesTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly HttpClient _client;

    public EntityBatchesTests(WebApplicationFactory<Program> factory)
    {
        _client = factory.CreateClient();
    }

    // Opens a modal and posts its form with its own fields, the given ones in their place.
    private async Task<HttpResponseMessage> PostModalAsync(string url, params (string Name, string Value)[] fields)
    {
        // The pattern needs name before value, both in double quotes. Inputs written the other way
        // round, inputs with no value, selects and textareas are not sent, and two inputs with the
        // same name make ToDictionary throw. Values are HTML-decoded because the page encodes
        // them, so &amp; comes back as &.
        var html = await _client.GetStringAsync(url);
        var form = Regex.Matches(html, "<input[^>]* name=\"([^\"]+)\"[^>]* value=\"([^\"]*)\"")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        // Given fields replace scraped ones or add new ones. A null value, as ActAsync passes when
        // no reason is given, goes out as an empty field.
        foreach (var (name, value) in fields)
        {
            form[name] = value;
        }
        // Posts to the action of the first form that has one; the relative URL resolves against
        // the client's base address.
        return await _client.PostAsync(Regex.Match(html, "<form[^>]* action=\"([^\"]+)\"").Groups[1].Value, new FormUrlEncodedContent(form));
    }

    private async Task<Guid> CreateAsync(string name)
    {
        // Sets the entity to Product and the name; the other fields keep the values the modal
        // rendered.
        var response = await PostModalAsync("/Batching/EntityBatches/CreateModal", ("EntityBatch.Entity", "Product"), ("EntityBatch.Name", name));
        // The create response body is expected to be EntityBatches/Details/ followed by the id, so
        // removing that prefix leaves only the GUID. Any other text makes Guid.Parse throw and the
        // test fail.
        return Guid.Parse((await response.Content.ReadAsStringAsync()).Replace("EntityBatches/Details/", ""));
    }

    /// <summary>
    /// The action goes in the query string, while the stamp and other fields come from the freshly
    /// loaded modal, so each call acts on the batch's current version.
    /// </summary>
    private Task<HttpResponseMessage> ActAsync(Guid id, string action, string reason = null) =>
        PostModalAsync($"/Batching/EntityBatches/ActionModal?id={id}&entityAction={action}", ("EntityBatch.Reason", reason));

    /// <summary>
    /// Widgets come back as plain HTML fragments, so assertions look at their markup.
    /// </summary>
    private Task<string> WidgetAsync(string widget, Guid id) => _client.GetStringAsync($"/BatchingWidgets/EntityBatches/{widget}?id={id}");

    /// <summary>
    /// Filters are expected to match partially and ignore case: entity=prod finds Product batches,
    /// and name=ALPHA finds "Alpha list" but not "Beta list". With status=1 added, a new batch no
    /// longer matches.
    /// </summary>
    [Fact]
    public async Task List_page_and_api_filter_the_batches()
    {
        await CreateAsync("Alpha list");
        await CreateAsync("Beta list");

        Assert.Contains("EntityBatchesTable", await _client.GetStringAsync("/Batching/EntityBatches"));
        var byName = await _client.GetStringAsync("/api/batching/entity-batches?entity=prod&name=ALPHA");
        Assert.Contains("Alpha list", byName);
        Assert.DoesNotContain("Beta list", byName);
        Assert.DoesNotContain("Alpha list", await _client.GetStringAsync("/api/batching/entity-batches?name=alpha&status=1"));
    }

    [Fact]
    public async Task Create_leads_to_the_details_page_with_its_widgets()
    {
        var id = await CreateAsync("Created batch");
        var details = await _client.GetStringAsync($"/Batching/EntityBatches/Details/{id}");

        // The four widget markers must appear in this order, with the batch name between the
        // details and stats widgets.
        Assert.Matches("\"EntityBatchActions\"[\\s\\S]*\"EntityBatchDetails\"[\\s\\S]*Created batch[\\s\\S]*\"EntityBatchStats\"[\\s\\S]*\"EntityBatchChangeLog\"", details);
        // Posts the create modal with an empty name and its rendered entity, and expects 400.
        var noName = await PostModalAsync("/Batching/EntityBatches/CreateModal", ("EntityBatch.Name", ""));
        Assert.Equal(HttpStatusCode.BadRequest, noName.StatusCode);
    }

    [Fact]
    public async Task Edit_saves_the_name_and_refuses_a_stale_stamp()
    {
        var id = await CreateAsync("Before edit");
        var editUrl = $"/Batching/EntityBatches/EditModal?id={id}";
        // Captured before any edit. The \w+ pattern takes only letters, digits and underscores, so
        // the whole stamp is captured only if it holds nothing else.
        var staleStamp = Regex.Match(await _client.GetStringAsync(editUrl), "ConcurrencyStamp\" value=\"(\\w+)").Groups[1].Value;

        // The first edit sends the page's fresh stamp and succeeds with 204, which leaves the
        // captured stamp out of date.
        Assert.Equal(HttpStatusCode.NoContent, (await PostModalAsync(editUrl, ("EntityBatch.Name", "After edit"))).StatusCode);
        // Reloads the modal but forces the old stamp back in, so the save must be refused and
        // "Lost edit" must never reach the details widget.
        var stale = await PostModalAsync(editUrl, ("EntityBatch.Name", "Lost edit"), ("EntityBatch.ConcurrencyStamp", staleStamp));

        Assert.Equal(HttpStatusCode.BadRequest, stale.StatusCode);
        Assert.Contains("After edit", await WidgetAsync("DetailsWidget", id));
    }

    [Fact]
    public async Task Actions_widget_offers_the_granted_actions_and_the_modal_runs_them()
    {
        var id = await CreateAsync("Workflow");
        // Re-saves the edit modal with its own values. This takes the new batch to Changed, the
        // status from which WorkflowTests expects Submit to be granted.
        await PostModalAsync($"/Batching/EntityBatches/EditModal?id={id}");

        Assert.Contains("data-entity-action=\"Submit\"", await WidgetAsync("ActionsWidget", id));
        Assert.Equal(HttpStatusCode.NoContent, (await ActAsync(id, "Submit")).StatusCode);
        // Rejecting with the reason "No" is expected to fail without moving the batch, since the
        // next reject with another reason still succeeds.
        Assert.Equal(HttpStatusCode.BadRequest, (await ActAsync(id, "Reject", "No")).StatusCode);
        Assert.Equal(HttpStatusCode.NoContent, (await ActAsync(id, "Reject", "Wrong prices")).StatusCode);
        // An action name the modal does not know also gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await ActAsync(id, "Unknown")).StatusCode);
        // After a rejection ClearData is offered, matching the Rejected row in WorkflowTests.
        Assert.Contains("data-entity-action=\"ClearData\"", await WidgetAsync("ActionsWidget", id));
    }

    [Fact]
    public async Task Change_log_lists_each_status_change_with_version_user_and_reason()
    {
        var id = await CreateAsync("Logged");
        await ActAsync(id, "Cancel", "Not needed any more");

        var log = await WidgetAsync("ChangeLogWidget", id);

        // Cancelling a new batch gives two log entries: version 1 New, then version 2 Withdrawn,
        // both by admin, with the reason after the later one.
        Assert.Matches("v1[\\s\\S]*New[\\s\\S]*admin[\\s\\S]*v2[\\s\\S]*Withdrawn[\\s\\S]*admin[\\s\\S]*Not needed any more", log);
    }

    /// <summary>
    /// Posts the file straight to the API as multipart, with the type in a fileType field and the
    /// file named rows.csv or rows.xlsx. Most callers ignore the response and check widgets
    /// instead.
    /// </summary>
    private Task<HttpResponseMessage> ImportAsync(Guid id, string fileType, byte[] file) =>
        _client.PostAsync($"/api/batching/entity-batches/{id}/import",
            new MultipartFormDataContent { { new StringContent(fileType), "fileType" }, { new ByteArrayContent(file), "file", "rows." + fileType } });

    /// <summary>
    /// The token comes from posting the import modal of batch tokenOf and is then used for the file
    /// of batch id. Passing two different ids checks that a token works only for its own batch.
    /// </summary>
    private async Task<HttpResponseMessage> DownloadAsync(Guid id, Guid tokenOf, string fileType)
    {
        var tokenResponse = await PostModalAsync($"/Batching/EntityBatches/ImportFromFileModal?id={tokenOf}&fileType={fileType}");
        // The modal post is expected to answer with JSON that holds a token property.
        var token = JsonDocument.Parse(await tokenResponse.Content.ReadAsStringAsync()).RootElement.GetProperty("token").GetString();
        return await _client.GetAsync($"/api/batching/entity-batches/{id}/file?token={token}");
    }

    [Fact]
    public async Task Csv_and_xlsx_files_import_rows_and_the_template_downloads()
    {
        var id = await CreateAsync("Imported");
        // Three data rows under a RowType,Sku header: two Price rows and one Stock row.
        await ImportAsync(id, "csv", Encoding.UTF8.GetBytes("RowType,Sku\nPrice,A1\nPrice,A2\nStock,A1\n"));

        // The counts follow the CSV: 3 rows in all, 2 Price and 1 Stock.
        Assert.Matches("Total rows</td><td>3[\\s\\S]*Price</td><td>2[\\s\\S]*Stock</td><td>1", await WidgetAsync("StatsWidget", id));
        // The import moves the batch to Changed and lists the row types found, joined with ", ".
        Assert.Matches(">Changed</dd>[\\s\\S]*>Price, Stock</dd>", await WidgetAsync("DetailsWidget", id));
        var modal = await _client.GetStringAsync($"/Batching/EntityBatches/ImportFromFileModal?id={id}&fileType=xlsx");
        Assert.Contains(".xlsx, .xls", modal);
        Assert.Contains("Price, Stock", modal);

        // Downloads the template for this batch, whose imported rows carry a Sku column.
        var template = await (await DownloadAsync(id, id, "xlsx")).Content.ReadAsStreamAsync();
        // Without a header row, MiniExcel keys each cell by column letter, so the template's
        // header line comes back as a data row. Single then requires the template to hold that
        // line alone.
        var header = (IDictionary<string, object>)MiniExcel.Query(template, excelType: ExcelType.XLSX).Single();
        // Unlike the CSV template of a batch without rows in the token test, which is RowType
        // alone, this template also has Sku.
        Assert.Equal(["RowType", "Sku"], header.Values);
        var xlsx = new MemoryStream();
        // SaveAs writes the property names RowType and Sku as the header, with one Stock row
        // below.
        xlsx.SaveAs(new[] { new { RowType = "Stock", Sku = "B1" } });
        // The one-row import replaces the earlier three rows, so the total drops from 3 to 1.
        await ImportAsync(id, "xlsx", xlsx.ToArray());
        Assert.Contains("Total rows</td><td>1", await WidgetAsync("StatsWidget", id));
    }

    [Fact]
    public async Task Download_token_works_once_and_for_its_own_batch_only()
    {
        // The tuple awaits its parts left to right, so id is created before other.
        var (id, other) = (await CreateAsync("Token"), await CreateAsync("Other"));

        // A token issued for id is refused for other.
        Assert.Equal(HttpStatusCode.BadRequest, (await DownloadAsync(other, id, "csv")).StatusCode);
        // Uses a fresh token, since each DownloadAsync call fetches a new one.
        var download = await DownloadAsync(id, id, "csv");
        // The CSV template of a batch without imported rows is just the RowType header.
        Assert.Equal("RowType", (await download.Content.ReadAsStringAsync()).Trim());
        // Repeating the exact request, token included, must now fail, so a token is spent by its
        // first successful use.
        var used = await _client.GetAsync(download.RequestMessage!.RequestUri);
        Assert.Equal(HttpStatusCode.BadRequest, used.StatusCode);
    }

    [Fact]
    public async Task Unreadable_file_is_refused_and_a_file_without_rows_fails_the_batch()
    {
        var id = await CreateAsync("Files");

        // CSV text sent as xlsx is refused with 400, and the batch stays New.
        Assert.Equal(HttpStatusCode.BadRequest, (await ImportAsync(id, "xlsx", Encoding.UTF8.GetBytes("RowType\nPrice\n"))).StatusCode);
        Assert.Contains(">New</dd>", await WidgetAsync("DetailsWidget", id));
        // A header with no rows is taken as a file but turns the batch to Failed.
        await ImportAsync(id, "csv", Encoding.UTF8.GetBytes("RowType\n"));
        Assert.Contains(">Failed</dd>", await WidgetAsync("DetailsWidget", id));
    }
}
