using System.Collections;
using System.Data;
using Oracle.DataAccess.Client;

namespace cz.belletix.db
{
    /// <summary>
    /// The application's database layer on one Oracle connection, which stays with the caller.
    /// </summary>
    public class DBLib
    {
        private readonly OracleConnection mConnection;

        public DBLib(OracleConnection connection)
        {
            mConnection = connection;
        }

        /// <summary>
        /// Runs the query with the parameters of paramColl, which may be null, and returns its rows.
        /// </summary>
        public DataTable GetDataTable(string selectString, ParameterCollection paramColl)
        {
            using (OracleCommand cmd = new OracleCommand(selectString, mConnection))
            using (OracleDataAdapter da = new OracleDataAdapter(cmd))
            {
                if (paramColl != null)
                    foreach (DictionaryEntry param in paramColl)
                        cmd.Parameters.Add((string)param.Key, param.Value);

                DataTable dataTable = new DataTable();
                da.Fill(dataTable);
                return dataTable;
            }
        }
    }
}
