/*
 * Wraps an Oracle command so that each execution is timed and, when enabled, recorded through
 * stored procedures on the same connection. ExecuteNonQuery, ExecuteScalar and ExecuteReader all
 * follow one sequence: stamp the start time, write an audit record through SaveCommand, run the
 * command, stamp the end time, then call SaveLog. OracleDataAdapterEx also uses the two public
 * timestamp fields; it sets them itself and then calls SaveLog. SaveLog depends on the current
 * HTTP request and a cached switch, so it records nothing outside a web request. Failures of the
 * recording procedures themselves are caught and dropped.
 */
using System;
using Oracle.DataAccess.Client;
using System.Data;
using Utils.Interfaces;
using System.Data.Common;
using System.Web.SessionState;
using cz.belletix.isor.Utils;

namespace RM
{
    public class OracleCommandEx : IDisposable
    {
        /// <summary>
        /// May be null; in that case SaveCommand writes nothing, and SaveLog records the caller as
        /// "notLogged" with id 0.
        /// </summary>
        IUserIdentity userIdentity;

        private OracleCommand m_cmd;

        /// <summary>
        /// SaveLog computes the logged duration from these two fields, so both must be set before
        /// SaveLog is called.
        /// </summary>
        public DateTime mBeginCommand;
        public DateTime mEndCommand;

        /// <summary>
        /// Forwards to the wrapped command's own parameter collection, so parameters added here are
        /// the ones SaveCommand and SaveLog list.
        /// </summary>
        public OracleCommandParametersEx Parameters;

        public OracleCommand Command { get { return m_cmd; } }
        public string CommandText { get { return m_cmd.CommandText; } }
        public OracleTransaction Transaction { get { return m_cmd.Transaction; } }

        public System.Data.CommandType CommandType
        {
            get { return m_cmd.CommandType; }
            set { m_cmd.CommandType = value; }
        }

        /// <summary>
        /// CommandName becomes the command text; CommandType stays Text until it is set, for
        /// example to StoredProcedure for a package call.
        /// </summary>
        public OracleCommandEx(IUserIdentity userIdentity, string CommandName, OracleConnection conn)
        {
            this.userIdentity = userIdentity;
            m_cmd = new OracleCommand(CommandName, conn);
            this.Parameters = new OracleCommandParametersEx(m_cmd);
        }

        /// <summary>
        /// The command starts with no text and no connection; both must be set on Command before
        /// execution, because the logging calls reuse that connection.
        /// </summary>
        public OracleCommandEx(IUserIdentity userIdentity)
        {
            this.userIdentity = userIdentity;
            m_cmd = new OracleCommand();
            this.Parameters = new OracleCommandParametersEx(m_cmd);
        }

        /// <summary>
        /// If the command throws, the exception propagates and SaveLog is skipped, although
        /// SaveCommand has already attempted its audit record.
        /// </summary>
        public int ExecuteNonQuery()
        {
            mBeginCommand = DateTime.Now;
            SaveCommand();
            int iResult = m_cmd.ExecuteNonQuery();
            mEndCommand = DateTime.Now;
            SaveLog();

            return iResult;
        }
        public object ExecuteScalar()
        {
            mBeginCommand = DateTime.Now;
            SaveCommand();
            object oResult = m_cmd.ExecuteScalar();
            mEndCommand = DateTime.Now;
            SaveLog();

            return oResult;
        }

        /// <summary>
        /// The end time is taken as soon as the reader opens, so the logged duration does not
        /// include reading rows; the caller owns the reader and must close it.
        /// </summary>
        public OracleDataReader ExecuteReader()
        {
            mBeginCommand = DateTime.Now;
            SaveCommand();
            OracleDataReader oResult = m_cmd.ExecuteReader();
            mEndCommand = DateTime.Now;
            SaveLog();

            return oResult;
        }


        /// <summary>
        /// Builds an XML description of the command text and every parameter value. It passes that
        /// description, with the identity's ids and short name, to RM_User_pkg.SaveExecutedCommand
        /// on the wrapped connection.
        /// </summary>
        private void SaveCommand()
        {
            // Nothing is recorded without an identity, or when its IdAdminUser is -1.
            if (userIdentity != null && userIdentity.IdAdminUser != -1)
            {
                string cmdDescription = string.Empty;

                cmdDescription += "<?xml version=\"1.0\" encoding=\"windows-1250\"?>\n";
                cmdDescription += "<ExecutedCommand Name=\"" + m_cmd.CommandText + "\">\n";

                // Convert.ToString turns a null value into an empty string before
                // FormatHelper.SafeStringForXml receives it.
                for (int i = 0; i < m_cmd.Parameters.Count; i++)
                    cmdDescription += "\t<Parameter Name=\"" +
                        m_cmd.Parameters[i].ParameterName + "\">" + FormatHelper.SafeStringForXml(Convert.ToString(m_cmd.Parameters[i].Value)) + "</Parameter>\n";

                cmdDescription += "</ExecutedCommand>\n";

                // Any exception from the audit call is swallowed, so a failed audit never stops
                // the main command from running.
                OracleCommand cmd = null;
                try
                {
                    cmd = new OracleCommand("RM_User_pkg.SaveExecutedCommand", m_cmd.Connection);
                    cmd.CommandType = System.Data.CommandType.StoredProcedure;

                    cmd.Parameters.Add("aIdAdministrator", OracleDbType.Int32, userIdentity.IdAdminUser, ParameterDirection.Input);
                    cmd.Parameters.Add("aIdNewIdentity", OracleDbType.Int32, userIdentity.IdUser, ParameterDirection.Input);
                    cmd.Parameters.Add("aCommandDescription", OracleDbType.Clob, cmdDescription, ParameterDirection.Input);
                    cmd.Parameters.Add("aIdUser", OracleDbType.Int32, userIdentity.IdUser, ParameterDirection.Input);
                    cmd.Parameters.Add("aUser", OracleDbType.Varchar2, userIdentity.ShortName, ParameterDirection.Input);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception) { }
                finally
                {
                    if (cmd != null)
                        cmd.Dispose();
                }
            }
        }


        /// <summary>
        /// OracleDataAdapterEx calls this directly after Fill. When the switch is on, it sends the
        /// command text, a parameter XML, the times and duration, the caller URL and IP, the user,
        /// and the session log id to RM_Log_pkg.SaveLogOraCall.
        /// </summary>
        public void SaveLog()
        {
            if (LoggingOraCall())
            {
                string cmdParams = @"<?xml version=""1.0"" encoding=""windows-1250""?><CommandParams>";
                for (int i = 0; i < m_cmd.Parameters.Count; i++)
                {
                    cmdParams += "<Param><ParamName>" + m_cmd.Parameters[i].ParameterName + "</ParamName><ParamValue>";
                    // Clob and Blob parameters, and Varchar2 parameters whose Size is over 500,
                    // are logged as the text ParamTooLong. For example, a Varchar2 of Size 4000 is
                    // replaced, while one of Size 500 is logged in full.
                    if (m_cmd.Parameters[i].OracleDbType == OracleDbType.Clob || m_cmd.Parameters[i].OracleDbType == OracleDbType.Blob || 
                        (m_cmd.Parameters[i].OracleDbType == OracleDbType.Varchar2 && m_cmd.Parameters[i].Size > 500))
                        cmdParams += "ParamTooLong";
                    else
                        cmdParams += FormatHelper.SafeStringForXml(Convert.ToString(m_cmd.Parameters[i].Value));
                    cmdParams += "</ParamValue></Param>";
                }
                cmdParams += "</CommandParams>";

                // The cast truncates the duration to whole milliseconds; for example, a begin of
                // 10:00:00.000 and an end of 10:00:01.2507 give 1250.
                TimeSpan ts = mEndCommand.Subtract(mBeginCommand);
                long duration = (long)ts.TotalMilliseconds;

                // The caller URL is the request value under AppUrlParameters.PgUrlIdent, or empty
                // when the request lacks that value.
                string callerUrl = System.Web.HttpContext.Current.Request[AppUrlParameters.PgUrlIdent] != null ? System.Web.HttpContext.Current.Request[AppUrlParameters.PgUrlIdent].ToString() : string.Empty;
                string user = userIdentity != null ? userIdentity.ShortName : "notLogged";
                int idUser = userIdentity != null ? userIdentity.IdUser : 0;
                // The session read is guarded; if it fails, the log id is passed as null.
                object sessionId = null;
                try
                {
                    sessionId = System.Web.HttpContext.Current.Session["Session_ServerLogUID"];
                }
                catch (Exception) { }


                OracleCommand cmd = null;
                try
                {
                    cmd = new OracleCommand("RM_Log_pkg.SaveLogOraCall", m_cmd.Connection);
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add("aCommand", OracleDbType.Clob, m_cmd.CommandText, ParameterDirection.Input);
                    cmd.Parameters.Add("aParams", OracleDbType.Clob, cmdParams, ParameterDirection.Input);
                    cmd.Parameters.Add("aBegin", OracleDbType.Date, mBeginCommand, ParameterDirection.Input);
                    cmd.Parameters.Add("aEnd", OracleDbType.Date, mEndCommand, ParameterDirection.Input);
                    cmd.Parameters.Add("aDuration", OracleDbType.Int64, duration, ParameterDirection.Input);
                    cmd.Parameters.Add("aCallerUrl", OracleDbType.Varchar2, callerUrl, ParameterDirection.Input);
                    cmd.Parameters.Add("aCallerIp", OracleDbType.Varchar2, (System.Web.HttpContext.Current.Request.UserHostAddress != null ? System.Web.HttpContext.Current.Request.UserHostAddress.ToString() : ""), ParameterDirection.Input);
                    cmd.Parameters.Add("aCaller", OracleDbType.Varchar2, user, ParameterDirection.Input);
                    cmd.Parameters.Add("aCallerId", OracleDbType.Int32, idUser, ParameterDirection.Input);
                    cmd.Parameters.Add("aUser", OracleDbType.Varchar2, user, ParameterDirection.Input);
                    cmd.Parameters.Add("aNow", OracleDbType.Date, DateTime.Now, ParameterDirection.Input);
                    cmd.Parameters.Add("aIdentifier", OracleDbType.Varchar2, null, ParameterDirection.Input);
                    cmd.Parameters.Add("aIdLogApp", OracleDbType.Int64, sessionId, ParameterDirection.Input);
                    cmd.ExecuteNonQuery();
                }
                catch (Exception) { }
                finally
                {
                    if (cmd != null) cmd.Dispose();
                }
            }
        }

        /// <summary>
        /// Reads the switch from the HTTP cache. On a miss, it loads IVALUE of the LOGGING_ORACALL
        /// row over the wrapped connection and caches it for 20 minutes with absolute expiry. Only
        /// a value that converts to 1 enables logging; any error, such as no HTTP context or a
        /// non-numeric value, returns false.
        /// </summary>
        private bool LoggingOraCall()
        {
            try
            {
                object oLogging = System.Web.HttpContext.Current.Cache.Get("LoggingOraCall");
                if (oLogging == null)
                {
                    OracleCommand cmd = null;
                    OracleDataAdapter da = null;
                    try
                    {
                        cmd = new OracleCommand("SELECT * FROM RM_RCBPARAM WHERE CODE = 'LOGGING_ORACALL'", m_cmd.Connection);
                        cmd.CommandType = CommandType.Text;
                        da = new OracleDataAdapter(cmd);
                        DataTable tab = new DataTable();
                        da.Fill(tab);
                        // If the table has no rows this throws, nothing is cached, and the query
                        // runs again on the next call.
                        oLogging = tab.Rows[0]["IVALUE"];
                    }
                    finally
                    {
                        if (cmd != null) cmd.Dispose();
                        if (da != null) da.Dispose();
                    }
                    System.Web.HttpContext.Current.Cache.Add("LoggingOraCall", oLogging, null, DateTime.Now.AddMinutes(20), System.Web.Caching.Cache.NoSlidingExpiration,
                        System.Web.Caching.CacheItemPriority.Normal, null);
                }
                return (Convert.ToInt32(oLogging) == 1);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Disposes only the wrapped command; any reader it returned and its connection remain the
        /// caller's to close.
        /// </summary>
        public void Dispose()
        {
            m_cmd.Dispose();
        }
    }
}
