namespace SELTANIA.RChart
{
    using System;
    using System.Data.Odbc;
    using System.Globalization;

    /** Reads chart values from a database through ODBC: each query gives a list "a|b|c" of the
        rows' first column.*/
    public class ODBCSource
    {
        private OdbcConnection connection = null;

        /** Opens a connection string, or a DSN when the text holds no "=".*/
        public void open(string conn)
        {
            connection = new OdbcConnection(conn.IndexOf("=") >= 0 ? conn : "DSN=" + conn);
            connection.Open();
        }

        public void close()
        {
            connection.Close();
        }

        public string executeQuery(string sql)
        {
            string r = "";
            using (OdbcCommand cmd = new OdbcCommand(sql, connection))
            using (OdbcDataReader rd = cmd.ExecuteReader())
                while (rd.Read())
                {
                    if (r.Length > 0) r += "|";
                    r += rd.IsDBNull(0) ? "NULL" : Convert.ToString(rd.GetValue(0), CultureInfo.InvariantCulture);
                }
            return r;
        }
    }
}
