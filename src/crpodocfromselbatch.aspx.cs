/*
 * Builds a PDF purchase summary for a batch of purchase orders and streams it into the HTTP
 * response. The batch data comes from a `PODocumentFromSelectBatch_Data` object in session.
 * `Page_Load` checks the login session, opens the database connection and calls
 * `ConfigureCrystalReports`. That method picks the report file from `printMode`, fills a header
 * table and a detail table, and binds both to the Crystal report before exporting. The detail rows
 * are built by `GendItemData`, which reads the column range and group number that
 * `GeneratePODocDataForCrytalReport` stores in fields just before each call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using MySql.Data.MySqlClient;
using InventoryStockCount;
using POSInventoryPOROModule;

public class Inventory_Report_CrPODocFromSelBatch : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected CrystalDecisions.Web.CrystalReportViewer CrystalReportViewer1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    POSMySQL.POSControl.CDBUtil dbUtil = new POSMySQL.POSControl.CDBUtil();
    MySqlConnection conn = new MySqlConnection();
    CrystalDecisions.CrystalReports.Engine.ReportDocument cryRpt = new CrystalDecisions.CrystalReports.Engine.ReportDocument();

    /// <summary>
    /// Read from session on each request; every header and detail value is taken from it.
    /// </summary>
    PODocumentFromSelectBatch_Data poDocFromSelBatch_Data;
    /// <summary>
    /// Holds one row per material per inventory group. `Head0`–`Head4` and
    /// `DataColumn0`–`DataColumn4` give five inventory slots per row.
    /// </summary>
    System.Data.DataTable dtPODocFromSelBatchDetail;
    System.Data.DataTable dtDocHeader;

    int langId = 2;



    int invId;
    /// <summary>
    /// Written to each detail row as `BatchGroup`. In "buy" mode it is never reassigned, so those
    /// rows carry 1. Otherwise it is the zero-based group index.
    /// </summary>
    int invGroup = 1;
    /// <summary>
    /// Kept as a decimal so the loop bound rounds a partial group of inventories up instead of
    /// dropping it.
    /// </summary>
    decimal numPage;
    /// <summary>
    /// `startColumn` and `stopColumn` are inclusive indexes into `InventoryListInBatch` for the
    /// current group. Both stay 0 unless the grouping loop sets them.
    /// </summary>
    int startColumn;
    int stopColumn;

    String printMode = "";
    /// <summary>
    /// Defines the schemas of the two tables that are later bound to the report; rows are added
    /// only after the page loads.
    /// </summary>
    public Inventory_Report_CrPODocFromSelBatch() {
        // สร้าง Table รายละเอียด
        dtPODocFromSelBatchDetail = new System.Data.DataTable("dtPODocFromSelBatchDetail");
        dtPODocFromSelBatchDetail.Columns.Add("No", System.Type.GetType("System.Int32"));
        dtPODocFromSelBatchDetail.Columns.Add("BatchGroup", System.Type.GetType("System.Int32"));
        dtPODocFromSelBatchDetail.Columns.Add("MaterialCode");
        dtPODocFromSelBatchDetail.Columns.Add("MaterialName");
        dtPODocFromSelBatchDetail.Columns.Add("MaterialUnit");
        dtPODocFromSelBatchDetail.Columns.Add("Head0");
        dtPODocFromSelBatchDetail.Columns.Add("Head1");
        dtPODocFromSelBatchDetail.Columns.Add("Head2");
        dtPODocFromSelBatchDetail.Columns.Add("Head3");
        dtPODocFromSelBatchDetail.Columns.Add("Head4");
        dtPODocFromSelBatchDetail.Columns.Add("DataColumn0", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("DataColumn1", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("DataColumn2", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("DataColumn3", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("DataColumn4", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("TotalRequestAmount", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("Bought", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("TotalPrice", System.Type.GetType("System.Decimal"));

        dtPODocFromSelBatchDetail.Columns.Add("DiffAmount", System.Type.GetType("System.Decimal"));
        dtPODocFromSelBatchDetail.Columns.Add("NewRequestAmount", System.Type.GetType("System.Decimal"));

        // สร้าง Table Header
        dtDocHeader = new System.Data.DataTable("dtDocHeader");
        dtDocHeader.Columns.Add("DocumentTypeName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("DocumentNumber", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("DocumentRefNumber", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("InvoiceRef", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("DocumentDate", System.Type.GetType("System.DateTime"));
        dtDocHeader.Columns.Add("DocumentNote", System.Type.GetType("System.String"));

        dtDocHeader.Columns.Add("VendorCode", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorAddress1", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorAddress2", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorCity", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("ProvinceName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorZipCode", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorTelephone", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorTermOfPayment", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorCreditDay", System.Type.GetType("System.String"));

        dtDocHeader.Columns.Add("InventoryName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("ToInventoryName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("FromInventoryName", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("VendorFax", System.Type.GetType("System.String"));

        dtDocHeader.Columns.Add("DueDate", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("InsertBy", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("UpdateBy", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("ApproveBy", System.Type.GetType("System.String"));
        dtDocHeader.Columns.Add("CancelBy", System.Type.GetType("System.String"));

    }



    protected void Page_Load(object sender, EventArgs e) {
        // Without a logged-in staff session, no report is built and the browser window is told to
        // close.
        if (Session["StaffID"] != null) {
            langId = Convert.ToInt32(Session["LangID"]);
            invId = Convert.ToInt32(Request.Params["invId"]);
            try {
                // A failure here is ignored, so `conn` keeps the unopened connection created by
                // the field initializer, and the staff lookups below run against it.
                this.conn = dbUtil.EstablishConnection();
            } catch {
            }
            ConfigureCrystalReports();
        } else {
            Response.Write("<script>window.close();</script>");
        }
    }

    /// <summary>
    /// Must run after `printMode` is read, because it branches on that field.
    /// </summary>
    public void GeneratePODocDataForCrytalReport() {


        // Casts the session entry directly; the batch data must already be stored under this key.
        poDocFromSelBatch_Data = (PODocumentFromSelectBatch_Data)Session["PoDocFromSelBatch_Data"];

        //********** dtDocHeader ******

        System.Data.DataRow drHeader = dtDocHeader.NewRow();
        drHeader["DocumentTypeName"] = "ใบสรุปสั่งซื้อ";
        drHeader["DocumentNumber"] = poDocFromSelBatch_Data.POBatchData.BatchNumber;

        // The date is formatted as a string such as "5 March 2024" before it goes into the
        // `DateTime` column.
        drHeader["DocumentDate"] = poDocFromSelBatch_Data.POBatchData.BatchDate.ToString("d' 'MMMM' 'yyyy");



        // Looks up four staff records, one each for the insert, update, approve and cancel IDs of
        // the PO document, and joins first and last name for display.
        Staffs insertStaff = new Staffs();
        insertStaff.StaffsInfo(dbUtil, conn, poDocFromSelBatch_Data.PODocumentData.InsertStaffID);


        drHeader["InsertBy"] = insertStaff.StaffFirstName + " " + insertStaff.StaffLastName;

        Staffs staffUpdate = new Staffs();
        staffUpdate.StaffsInfo(dbUtil, conn, poDocFromSelBatch_Data.PODocumentData.UpdateStaffID);
        drHeader["UpdateBy"] = staffUpdate.StaffFirstName + " " + staffUpdate.StaffLastName;

        Staffs approveStaff = new Staffs();
        approveStaff.StaffsInfo(dbUtil, conn, poDocFromSelBatch_Data.PODocumentData.ApproveDocStaffID);
        drHeader["ApproveBy"] = approveStaff.StaffFirstName + " " + approveStaff.StaffLastName;

        Staffs cancelStaff = new Staffs();
        cancelStaff.StaffsInfo(dbUtil, conn, poDocFromSelBatch_Data.PODocumentData.CancelStaffID);
        drHeader["CancelBy"] = cancelStaff.StaffFirstName + " " + cancelStaff.StaffLastName;

        // Only one header row is ever added.
        dtDocHeader.Rows.Add(drHeader);
        //********** dtDocHeader ******



        if (poDocFromSelBatch_Data.MaterialInMatrixList.Count > 0) {

            // In "buy" mode `GendItemData` runs once with `startColumn` and `stopColumn` both
            // still 0, so only inventory index 0 fills a slot.
            if (printMode == "buy") {
                GendItemData();
            } else {
                // With 12 inventories, `numPage` is 2.4, so `i` runs 0, 1, 2. That gives groups
                // 0–4, 5–9 and 10–11.
                numPage = poDocFromSelBatch_Data.InventoryListInBatch.Count / 5m;
                for (int i = 0; i < numPage; i++) {
                    startColumn = i * 5;
                    // Caps the last group at the final inventory index.
                    stopColumn = Math.Min(startColumn + 4, poDocFromSelBatch_Data.InventoryListInBatch.Count - 1);

                    // Each call appends another full set of material rows, so the detail table
                    // ends up with materials × groups rows, told apart by `BatchGroup`.
                    invGroup = i;
                    GendItemData();
                }
            }
        }
    }


    private void ConfigureCrystalReports() {

        printMode = Request.Params.Get("printMode");


        // "buy" mode swaps in a different report file; every other value uses the batch summary
        // layout.
        String reportPath = Server.MapPath("CrPODocFromSelBatch.rpt");
        if (printMode == "buy") {
            reportPath = Server.MapPath("CrVegetablesBuying.rpt");
        }


        // The tables are filled before the report is loaded and bound, because `SetDataSource`
        // takes the data as it is at that moment.
        this.GeneratePODocDataForCrytalReport();

        cryRpt.Load(reportPath);


        System.Data.DataSet ds = new System.Data.DataSet();
        ds.Tables.Add(dtPODocFromSelBatchDetail);
        ds.Tables.Add(dtDocHeader);

        cryRpt.SetDataSource(ds);

        // Writes the PDF into the response with `false` for the attachment flag, so it opens
        // inline. The viewer assignment afterwards does not change this output.
        cryRpt.ExportToHttpResponse(CrystalDecisions.Shared.ExportFormatType.PortableDocFormat, Response, false, "ใบสรุปสั่งซื้อ");
        CrystalReportViewer1.ReportSource = cryRpt;
    }


    /// <summary>
    /// Reads the shared fields `startColumn`, `stopColumn` and `invGroup`. It matches
    /// `MaterialInMatrixList[i]` to `PODocumentData.DocDetailList[i]` and
    /// `RequestDocumentData.DocDetailList[i]` by position, so all three lists must share the same
    /// order.
    /// </summary>
    protected void GendItemData() {

        for (int i = 0; i < poDocFromSelBatch_Data.MaterialInMatrixList.Count; i++) {

            decimal numberTemp = 0;
            decimal newRequestAmountTemp = 0;
            System.Data.DataRow drpodf = dtPODocFromSelBatchDetail.NewRow();
            // Numbering restarts at 1 for each inventory group.
            drpodf["No"] = (i + 1);
            drpodf["MaterialCode"] = poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialData.MaterialCode;
            drpodf["MaterialName"] = poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialData.MaterialName;
            drpodf["MaterialUnit"] = poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialData.UnitLargeName;

            decimal totalPrice = poDocFromSelBatch_Data.PODocumentData.DocDetailList[i].Amount * poDocFromSelBatch_Data.PODocumentData.DocDetailList[i].PricePerUnit;
            drpodf["TotalPrice"] = String.Format("{0:#,#0.##}", totalPrice);
            // The difference is bought minus requested. For example, 10 bought against 7 requested
            // gives a difference of 3, which becomes the default new request. 5 against 7 gives −2
            // and leaves the new request at 0.
            numberTemp = poDocFromSelBatch_Data.PODocumentData.DocDetailList[i].Amount - poDocFromSelBatch_Data.MaterialInMatrixList[i].TotalDisplayAmount;
            if (numberTemp > 0) {
                newRequestAmountTemp = numberTemp;
            }

            drpodf["DiffAmount"] = String.Format("{0:#,#0.##}", numberTemp);

            // When the request document has lines, its amount at the same index replaces the
            // computed value. If that index is out of range, the exception is swallowed and the
            // computed value stays.
            if (poDocFromSelBatch_Data.RequestDocumentData.DocDetailList.Count > 0) {
                try {


                    newRequestAmountTemp = poDocFromSelBatch_Data.RequestDocumentData.DocDetailList[i].Amount;
                } catch {
                }
            }

            drpodf["NewRequestAmount"] = String.Format("{0:#,#0.##}", newRequestAmountTemp);


            // Starts at −1 so the first increment lands on slot 0. For the group 5–9, `j` = 5, 6,
            // 7, 8, 9 maps to slots 0–4, giving slot = `j` − `startColumn`.
            int subIndexColums = -1;
            for (int j = startColumn; j <= stopColumn; j++) {

                if (j != stopColumn) {
                    // Since `j` is always below the inventory count, this is true only for `j` =
                    // 0, which restarts the slot at 0.
                    if ((j % poDocFromSelBatch_Data.InventoryListInBatch.Count) == 0) {
                        subIndexColums = 0;
                    } else {
                        // For a two-inventory group such as 10–11, the first column goes to slot 0
                        // and the stop column to slot 1.
                        if (startColumn == (stopColumn - 1)) {
                            subIndexColums = 0;
                        } else {
                            subIndexColums = subIndexColums + 1;
                        }
                    }

                    decimal displayAmount = 0;

                    // An empty per-inventory list leaves the amount at 0. A non-empty list is
                    // indexed by the global inventory index `j`, not by the slot.
                    if (poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialInInventoryList.Count > 0) {

                        displayAmount = poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialInInventoryList[j].DisplayAmount;
                    }
                    drpodf["Head" + subIndexColums] = poDocFromSelBatch_Data.InventoryListInBatch[j].InventoryName;
                    drpodf["DataColumn" + subIndexColums] = String.Format("{0:#,#0.##}", displayAmount);
                }
                // stopColumn
                else {
                    // The stop column always takes the next slot after the previous one. Slots
                    // past it stay unset, so a group of 2 leaves `Head2`–`Head4` empty.
                    subIndexColums = subIndexColums + 1;

                    decimal displayAmount = 0;

                    if (poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialInInventoryList.Count > 0) {

                        displayAmount = poDocFromSelBatch_Data.MaterialInMatrixList[i].MaterialInInventoryList[j].DisplayAmount;
                    }



                    drpodf["Head" + subIndexColums] = poDocFromSelBatch_Data.InventoryListInBatch[j].InventoryName;
                    drpodf["DataColumn" + subIndexColums] = String.Format("{0:#,#0.##}", displayAmount);
                }
            }

            drpodf["Bought"] = String.Format("{0:#,#0.##}", poDocFromSelBatch_Data.PODocumentData.DocDetailList[i].Amount);
            drpodf["TotalRequestAmount"] = String.Format("{0:#,#0.##}", poDocFromSelBatch_Data.MaterialInMatrixList[i].TotalDisplayAmount);
            // Lets the report separate the repeated material rows by inventory group.
            drpodf["BatchGroup"] = invGroup;

            dtPODocFromSelBatchDetail.Rows.Add(drpodf);
        }
    }
    /// <summary>
    /// Closes the database connection and closes and disposes the report document held by this page
    /// instance.
    /// </summary>
    protected void Page_Unload() {
        this.conn.Close();
        this.cryRpt.Close();
        this.cryRpt.Dispose();
    }
}
