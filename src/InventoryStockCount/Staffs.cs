/*
 * Loads one staff member's first and last name from the staffs table into this object's two
 * properties, taking only the first row the reader returns.
 */
using MySql.Data.MySqlClient;
using POSMySQL.POSControl;

namespace InventoryStockCount {
    public class Staffs {
        public string StaffFirstName { get; set; } = "";
        public string StaffLastName { get; set; } = "";

        public void StaffsInfo(CDBUtil dbUtil, MySqlConnection conn, int staffId) {
            // The ID is joined into the SQL text. When no row matches, both names keep their
            // previous values, which start as empty strings.
            using (MySqlDataReader reader = dbUtil.List("SELECT StaffFirstName, StaffLastName FROM staffs WHERE StaffID = " + staffId, conn)) {
                if (reader.Read()) {
                    StaffFirstName = reader.GetString(0);
                    StaffLastName = reader.GetString(1);
                }
            }
        }
    }
}
