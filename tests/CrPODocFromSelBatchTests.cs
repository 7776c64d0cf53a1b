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

    static async Task<XElement> Print(XDocument batch, string printMode) {
        HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        HttpResponseMessage response = await client.PostAsync(Site + "selbatch.aspx?printMode=" + printMode, new StringContent(batch.ToString()));
        return XElement.Parse(await response.Content.ReadAsStringAsync());
    }

    static XElement[] Rows(XElement report) {
        return report.Elements("dtPODocFromSelBatchDetail").ToArray();
    }

    static string[] Values(XElement row, string column, int count) {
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
        Assert.Equal(new[] { "0", "0", "1", "1" }, rows.Select(r => (string)r.Element("BatchGroup")));
        Assert.Equal(new[] { "V001", "V002", "V001", "V002" }, rows.Select(r => (string)r.Element("MaterialCode")));
        Assert.Equal(new[] { "สาขา 1", "สาขา 2", "สาขา 3", "สาขา 4", "สาขา 5" }, Values(rows[1], "Head", 5));
        Assert.Equal(new[] { "2", "0", "1", "1", "0" }, Values(rows[1], "DataColumn", 5));
        Assert.Equal(new[] { "สาขา 6", "สาขา 7", null }, Values(rows[2], "Head", 3));
        Assert.Equal(new[] { "2", "3", null }, Values(rows[2], "DataColumn", 3));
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
        string body = await new HttpClient().GetStringAsync(Site + "crpodocfromselbatch.aspx");
        Assert.StartsWith("<script>window.close();</script>", body);
        Assert.DoesNotContain("dtDocHeader", body);
    }

    [Fact]
    public async Task AmountsFollowThePurchaseAndTheRequestDocument() {
        string[] amounts = { "TotalPrice", "DiffAmount", "NewRequestAmount" };
        XElement[] rows = Rows(await Print(Batch(), ""));
        Assert.Equal(new[] { "307.5", "3", "3" }, amounts.Select(c => (string)rows[0].Element(c)));
        Assert.Equal(new[] { "150", "-3", "0" }, amounts.Select(c => (string)rows[1].Element(c)));

        XDocument batch = Batch();
        batch.Root.Add(new XElement("RequestDocumentData", new XElement("DocDetailList", new XElement("DocDetail_Data", new XElement("Amount", 7)))));
        rows = Rows(await Print(batch, ""));
        Assert.Equal("7", (string)rows[0].Element("NewRequestAmount"));
        Assert.Equal("0", (string)rows[1].Element("NewRequestAmount"));
    }
}
