// Stand-in for SAP Crystal Reports, which no registry serves and which does not run here.
// Its export writes the DataSet the report would be drawn from as XML, its root named after the layout.
using System.Data;
using System.IO;
using System.Web;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Shared {
    public enum ExportFormatType { PortableDocFormat }
}

namespace CrystalDecisions.CrystalReports.Engine {
    public class ReportDocument {
        string layoutName;
        DataSet dataSet;

        public void Load(string fileName) {
            layoutName = Path.GetFileNameWithoutExtension(fileName);
        }

        public void SetDataSource(DataSet dataSet) {
            this.dataSet = dataSet;
        }

        /// <summary>
        /// Ignores format and attachment; writes the DataSet as XML, unlike Crystal's PDF.
        /// </summary>
        public void ExportToHttpResponse(ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName) {
            dataSet.DataSetName = layoutName;
            response.Clear();
            response.ContentType = "text/xml";
            dataSet.WriteXml(response.Output);
            response.End();
        }

        public void Close() {
            layoutName = null;
            dataSet = null;
        }

        public void Dispose() {
            Close();
        }
    }
}

namespace CrystalDecisions.Web {
    public class CrystalReportViewer : System.Web.UI.Control {
        public object ReportSource { get; set; }
    }
}
