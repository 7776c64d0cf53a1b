/*
 * Opens MySQL connections from the configured "POS" connection string and runs query text, handing
 * back an open reader that the caller must dispose.
 */
using System.Configuration;
using MySql.Data.MySqlClient;

namespace POSMySQL.POSControl {
    public class CDBUtil {
        public MySqlConnection EstablishConnection() {
            MySqlConnection conn = new MySqlConnection(ConfigurationManager.ConnectionStrings["POS"].ConnectionString);
            conn.Open();
            return conn;
        }

        public MySqlDataReader List(string sqlQuery, MySqlConnection conn) {
            return new MySqlCommand(sqlQuery, conn).ExecuteReader();
        }
    }
}
