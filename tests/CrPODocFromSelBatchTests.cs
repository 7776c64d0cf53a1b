/*
 * Checks the purchase-batch printout over HTTP. Each test builds a batch from batch.xml, posts it
 * to selbatch.aspx with a printMode, parses the response body as XML, and reads the report's
 * header and detail rows. Detail rows carry inventories in groups of five, with a BatchGroup index
 * and columns Head0–Head4 and DataColumn0–DataColumn4. The tests cover grouping, padding of the
 * last group, amounts, the choice of layout and the case of no session. The expected names rely on
 * the staff records the site is seeded with.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

// Talks to the site that `bash run.sh test` serves, with the staffs of tests/staffs.sql.
public class CrPODocFromSelBatchTests {
    const string Site = "http://127.0.0.1:8080/";

    static XDocument Batch() {
        return XDocument.Load(Path.Combine(AppContext.BaseDirectory, "batch.xml"));
    }

    /// <summary>
    /// Rewrites the batch to hold the given number of inventories, named with suffixes 1..n. It
    /// gives every material the display amounts 1..n in the same order, so column k should always
    /// show value k.
    /// </summary>
    static XDocument Batch(int inventories) {
        XDocument batch = Batch();
        batch.Root.Element("InventoryListInBatch").ReplaceNodes(Enumerable.Range(1, inventories).Select(k => new XElement("Inventory_Data", new XElement("InventoryName", "สาขา " + k))));
        foreach (XElement list in batch.Descendants("MaterialInInventoryList")) {
            list.ReplaceNodes(Enumerable.Range(1, inventories).Select(k => new XElement("MaterialInInventory_Data", new XElement("DisplayAmount", k))));
        }
        return batch;
    }

    static Task<HttpResponseMessage> Post(XDocument batch, string printMode) {
        // Each call gets a fresh cookie container, so session cookies carry only within this one
        // request and are never shared between tests.
        HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        return client.PostAsync(Site + "selbatch.aspx?printMode=" + printMode, new StringContent(batch.ToString()));
    }

    static async Task<XElement> Print(XDocument batch, string printMode) {
        return XElement.Parse(await (await Post(batch, printMode)).Content.ReadAsStringAsync());
    }

    static XElement[] Rows(XElement report) {
        return report.Elements("dtPODocFromSelBatchDetail").ToArray();
    }

    static string[] Values(XElement row, string column, int count) {
        // Reads the elements column0 through column(count-1) from a row. An absent element reads
        // as null, which is how unused columns of a short last group appear.
        return Enumerable.Range(0, count).Select(i => (string)row.Element(column + i)).ToArray();
    }

    [Fact]
    public async Task PurchaseSummaryHasTheHeaderAndAGroupForEachFiveInventories() {
        XElement report = await Print(Batch(), "");
        Assert.Equal("CrPODocFromSelBatch", report.Name.LocalName);
        XElement header = report.Element("dtDocHeader");
        Assert.Equal("PB2026120001", (string)header.Element("DocumentNumber"));
        Assert.StartsWith("2026-12-10T00:00:00", (string)header.Element("DocumentDate"));
        Assert.Equal("สมชาย ใจดี", (string)header.Element("InsertBy"));
        Assert.Equal("สมหญิง รักงาน", (string)header.Element("UpdateBy"));
        Assert.Equal("วิชัย ซื่อตรง", (string)header.Element("ApproveBy"));
        Assert.Equal(" ", (string)header.Element("CancelBy"));

        XElement[] rows = Rows(report);
        // The base batch has seven inventories and two materials, so both materials appear in
        // group 0 (inventories 1–5) and again in group 1 (inventories 6–7).
        Assert.Equal(new[] { "0", "0", "1", "1" }, rows.Select(r => (string)r.Element("BatchGroup")));
        Assert.Equal(new[] { "V001", "V002", "V001", "V002" }, rows.Select(r => (string)r.Element("MaterialCode")));
        Assert.Equal(new[] { "สาขา 1", "สาขา 2", "สาขา 3", "สาขา 4", "สาขา 5" }, Values(rows[1], "Head", 5));
        Assert.Equal(new[] { "2", "0", "1", "1", "0" }, Values(rows[1], "DataColumn", 5));
        // The second group holds only two inventories, so its third column is absent rather than
        // blank.
        Assert.Equal(new[] { "สาขา 6", "สาขา 7", null }, Values(rows[2], "Head", 3));
        Assert.Equal(new[] { "2", "3", null }, Values(rows[2], "DataColumn", 3));
    }

    [Theory]
    [InlineData(10)]
    [InlineData(11)]
    public async Task EachInventoryIsPrintedOnceInItsGroupOfFive(int inventories) {
        XElement[] rows = Rows(await Print(Batch(inventories), "")).Where(r => (string)r.Element("MaterialCode") == "V001").ToArray();
        // This is the ceiling of inventories / 5: 10 inventories give 2 groups, and 11 give 3, the
        // last holding only inventory 11.
        Assert.Equal((inventories + 4) / 5, rows.Length);
        for (int group = 0; group < rows.Length; group++) {
            // Expected inventory numbers for this group, with 0 marking padding past the last
            // inventory. For example, group 2 of 11 inventories gives 11, 0, 0, 0, 0.
            int[] columns = Enumerable.Range(group * 5 + 1, 5).Select(k => k <= inventories ? k : 0).ToArray();
            Assert.Equal(group.ToString(), (string)rows[group].Element("BatchGroup"));
            Assert.Equal(columns.Select(k => k > 0 ? "สาขา " + k : null), Values(rows[group], "Head", 5));
            Assert.Equal(columns.Select(k => k > 0 ? k.ToString() : null), Values(rows[group], "DataColumn", 5));
        }
    }

    [Fact]
    public async Task AMaterialMissingAnInventoryFailsInsteadOfPrintingABlankColumn() {
        XDocument batch = Batch();
        // Removing the first material's first inventory amount makes its list one shorter than the
        // inventory list, and the page must answer 500.
        batch.Descendants("MaterialInInventory_Data").First().Remove();
        Assert.Equal(HttpStatusCode.InternalServerError, (await Post(batch, "")).StatusCode);
    }

    [Fact]
    public async Task BuyModePrintsTheVegetablesBuyingSheetWithARowPerMaterial() {
        XElement report = await Print(Batch(), "buy");
        Assert.Equal("CrVegetablesBuying", report.Name.LocalName);
        Assert.Equal("PB2026120001", (string)report.Element("dtDocHeader").Element("DocumentNumber"));
        Assert.Equal(new[] { "ผักกาดขาว", "คะน้า" }, Rows(report).Select(r => (string)r.Element("MaterialName")));
    }

    [Fact]
    public async Task NobodySignedInClosesTheWindowAndPrintsNothing() {
        // A new client that has posted no batch stands for a visitor with no session, so the page
        // must emit only the close-window script and no report data.
        string body = await new HttpClient().GetStringAsync(Site + "crpodocfromselbatch.aspx");
        Assert.StartsWith("<script>window.close();</script>", body);
        Assert.DoesNotContain("dtDocHeader", body);
    }

    [Fact]
    public async Task AmountsFollowThePurchaseAndTheRequestDocument() {
        string[] amounts = { "TotalPrice", "DiffAmount", "NewRequestAmount" };
        XElement[] rows = Rows(await Print(Batch(), ""));
        // The second material expects a difference of -3 and a new request amount of 0.
        Assert.Equal(new[] { "307.5", "3", "3" }, amounts.Select(c => (string)rows[0].Element(c)));
        Assert.Equal(new[] { "150", "-3", "0" }, amounts.Select(c => (string)rows[1].Element(c)));

        XDocument batch = Batch();
        // A request document with a single detail line of amount 7 changes only the first
        // material's new request amount; the second stays 0.
        batch.Root.Add(new XElement("RequestDocumentData", new XElement("DocDetailList", new XElement("DocDetail_Data", new XElement("Amount", 7)))));
        rows = Rows(await Print(batch, ""));
        Assert.Equal("7", (string)rows[0].Element("NewRequestAmount"));
        Assert.Equal("0", (string)rows[1].Element("NewRequestAmount"));
    }
}
