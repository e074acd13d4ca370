/*
 * Runs Oracle queries and keeps their results in the ASP.NET web cache with absolute expiration.
 * The instance GetData overloads cache a DataTable or DataSet under the name passed to the
 * constructor, and the static generic GetData caches a converted list under a key the caller
 * passes. On a miss, all of them fall through to the static SelectData overloads. SelectData
 * builds a command and an adapter for one query, fills the result and disposes both, leaving the
 * connection with the caller.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Caching;
using cz.belletix.db;
using System.Data;
using System.Linq;
using Oracle.DataAccess.Client;
using RM;
using Utils.Interfaces;

// Summary:
//     Caches all types objects
namespace cz.belletix.isor.Utils
{
    /// <summary>
    /// Summary description for CacheDb.
    /// </summary>
    public class CacheDb
    {
        /// <summary>
        /// Minutes until an entry stored by the DataTable and generic GetData overloads expires,
        /// counted from insertion; with 20, a row changed in the database can be served unchanged
        /// for up to 20 minutes.
        /// </summary>
        public const int Expiration = 20;
        /// <summary>
        /// The only cache key the instance methods use. The query text and parameters are not part
        /// of it, so two different queries through one instance share the first cached result until
        /// it expires.
        /// </summary>
        private readonly string mCacheItemName;


        public CacheDb(string cacheItemName)
        {
            mCacheItemName = cacheItemName;
        }

        public static DataTable SelectData(cz.belletix.db.DBLib DB, string selectString,
                                           cz.belletix.db.ParameterCollection paramColl)
        {
            // The two-argument GetData passes null here for paramColl.
            return DB.GetDataTable(selectString, paramColl);
        }

        public DataTable GetData(cz.belletix.db.DBLib DB, string selectString)
        {
            return GetData(DB, selectString, null);
        }

        /// <summary>
        /// for simple transaction without modification data
        /// </summary>
        public DataTable GetData(cz.belletix.db.DBLib DB, string selectString, cz.belletix.db.ParameterCollection paramColl)
        {
            DataTable dataTable = (DataTable)HttpContext.Current.Cache.Get(mCacheItemName);
            if (dataTable == null)
            {
                dataTable = SelectData(DB, selectString, paramColl);
                // Cache.Add keeps an entry already present under the key. If another request
                // filled the key meanwhile, that entry stays, and this call still returns its own
                // freshly loaded table.
                HttpContext.Current.Cache.Add(mCacheItemName, dataTable, null,
                                              DateTime.Now.AddMinutes(CacheDb.Expiration), Cache.NoSlidingExpiration,
                                              CacheItemPriority.Normal, null);
            }
            return dataTable;
        }

        /// <summary>
        /// for simple transaction without modification data
        /// </summary>
        public static List<T> GetData<T>(string key, cz.belletix.db.DBLib db, string selectString, cz.belletix.db.ParameterCollection paramColl, Func<DataRow, T> transformItem, Func<List<T>, List<T>> transformResult)
        {
            // Entries are told apart only by key, so the caller's key has to change whenever the
            // query or its parameters change.
            var retVal = (List<T>)HttpContext.Current.Cache.Get(key);
            if (retVal == null)
            {
                DataTable dtSource = SelectData(db, selectString, paramColl);
                // Without transformItem, retVal stays null: nothing is cached, null is returned
                // and the query runs on every call.
                if (transformItem != null)
                {
                    retVal = dtSource.Rows.Cast<DataRow>().Select(dr => transformItem(dr)).ToList();
                }

                if (retVal != null)
                {
                    // transformResult runs once per load on the whole list, for example to sort or
                    // filter it, and the cached list is its result. An empty table still yields an
                    // empty list, and that list is cached.
                    if (transformResult != null) retVal = transformResult(retVal);
                    HttpContext.Current.Cache.Add(key, retVal, null, DateTime.Now.AddMinutes(Expiration), Cache.NoSlidingExpiration, CacheItemPriority.Normal, null);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Populates a DataSet object based on an SQL query.
        /// </summary>
        /// <param name="con">A connection to an Oracle database. Must be a valid Oracle connection!!!</param>
        /// <param name="selectString">An SQL query to execute.</param>
        /// <returns>Returns a DataSet object.</returns>
        public DataSet GetData(IUserIdentity userIdentity, OracleConnection con, string selectString, int expiration)
        {
            return GetData(userIdentity, con, selectString, CommandType.Text, expiration);
        }

        /// <summary>
        /// Populates a DataSet object based on an SQL query.
        /// </summary>
        /// <param name="con">A connection to an Oracle database. Must be a valid Oracle connection!!!</param>
        /// <param name="selectString">An SQL query to execute.</param>
        /// <returns>Returns a DataSet object.</returns>
        public DataSet GetData(IUserIdentity userIdentity, OracleConnection con, string selectString, CommandType ctSelectType, int expiration)
        {
            DataSet dataSet = (DataSet)HttpContext.Current.Cache.Get(mCacheItemName);
            if (dataSet == null)
            {
                dataSet = SelectData(userIdentity, con, selectString, ctSelectType);
                // Caches the same way as the DataTable overload, but the lifetime comes from the
                // expiration argument in minutes instead of Expiration.
                HttpContext.Current.Cache.Add(mCacheItemName, dataSet, null,
                                              DateTime.Now.AddMinutes(expiration), Cache.NoSlidingExpiration,
                                              CacheItemPriority.Normal, null);
            }
            return dataSet;
        }

        /// <summary>
        /// Populates a DataSet object based on an SQL query.
        /// </summary>
        /// <param name="con">A connection to an Oracle database. Must be a valid Oracle connection!!!</param>
        /// <param name="selectString">An SQL query to execute.</param>
        /// <returns>Returns a DataSet object.</returns>
        public static DataSet SelectData(IUserIdentity userIdentity, OracleConnection con, string selectString)
        {
            return SelectData(userIdentity, con, selectString, CommandType.Text);
        }

        /// <summary>
        /// Populates a DataSet object based on an SQL query.
        /// </summary>
        /// <param name="con">A connection to an Oracle database. Must be a valid Oracle connection!!!</param>
        /// <param name="selectString">An SQL query to execute.</param>
        /// <returns>Returns a DataSet object.</returns>
        public static DataSet SelectData(IUserIdentity userIdentity, OracleConnection con, string selectString, CommandType ctSelectType)
        {
            OracleCommandEx oraCommand = null;
            OracleDataAdapterEx oraAdapter = null;
            try
            {
                switch (ctSelectType)
                {
                    case CommandType.Text:
                        // For CommandType.Text the statement text runs as given, and the adapter
                        // fills the DataSet from its result.
                        oraCommand = new OracleCommandEx(userIdentity, selectString, con);
                        oraCommand.CommandType = CommandType.Text;
                        oraAdapter = new OracleDataAdapterEx(oraCommand);
                        var dataSet = new DataSet();
                        oraAdapter.Fill(dataSet);
                        return dataSet;
                    case CommandType.StoredProcedure:
                        oraCommand = new OracleCommandEx(userIdentity, selectString, con);
                        oraCommand.CommandType = CommandType.StoredProcedure;
                        // The stored procedure must expose an output ref cursor parameter named
                        // aCur; the adapter reads the rows from that cursor into the DataSet.
                        oraCommand.Parameters.Add("aCur", OracleDbType.RefCursor, ParameterDirection.Output);
                        oraAdapter = new OracleDataAdapterEx(oraCommand);
                        var ds = new DataSet();
                        oraAdapter.Fill(ds);
                        return ds;
                    default:
                        // Any other command type, such as TableDirect, is rejected before a
                        // command is created.
                        throw new NotSupportedException(string.Format("The option '{0}' is not supported here!", ctSelectType));
                }
            }
            finally
            {
                // Runs after the return value is taken and also on failure, so the command and
                // adapter are released in every case. con is not closed here and stays with the
                // caller.
                if (oraCommand != null)
                {
                    oraCommand.Dispose();
                }
                if (oraAdapter != null)
                {
                    oraAdapter.Dispose();
                }
            }
        }
    }
}
