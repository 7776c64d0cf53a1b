<%@ Page Language="C#" %>
<%@ Import Namespace="POSInventoryPOROModule" %>
<script runat="server">
    // Stand-in for the sign-in and batch-selection pages: takes a batch as XML and opens the report.
    protected void Page_Load(object sender, EventArgs e) {
        System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(PODocumentFromSelectBatch_Data));
        Session["PoDocFromSelBatch_Data"] = serializer.Deserialize(Request.InputStream);
        Session["StaffID"] = 1;
        Session["LangID"] = 2;
        Response.Redirect("crpodocfromselbatch.aspx?invId=1&printMode=" + Request.Params["printMode"]);
    }
</script>
