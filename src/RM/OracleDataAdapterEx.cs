/*
 * Fills DataTables and DataSets from the command of an OracleCommandEx and records each fill
 * through that wrapper's log. Each Fill sets the wrapper's begin and end timestamps around the
 * underlying fill and then calls its SaveLog, so the logged duration includes fetching the rows.
 */
using System;
using Oracle.DataAccess.Client;
using System.Data;

namespace RM
{
    public class OracleDataAdapterEx : IDisposable
    {
        private OracleDataAdapter m_da;
        private OracleCommandEx mCmd;

        public OracleDataAdapterEx(OracleCommandEx cmd)
        {
            this.mCmd = cmd;
            m_da = new OracleDataAdapter(cmd.Command);
        }

        /// <summary>
        /// Fills call SaveLog only; no SaveCommand audit record is written.
        /// </summary>
        public int Fill(DataTable dt)
        {
            mCmd.mBeginCommand = DateTime.Now;
            int result = m_da.Fill(dt);
            mCmd.mEndCommand = DateTime.Now;
            mCmd.SaveLog();

            return result;
        }
        public int Fill(DataSet ds)
        {
            mCmd.mBeginCommand = DateTime.Now;
            int result = m_da.Fill(ds);
            mCmd.mEndCommand = DateTime.Now;
            mCmd.SaveLog();

            return result;
        }
        public int Fill(DataSet ds, string name)
        {
            mCmd.mBeginCommand = DateTime.Now;
            int result = m_da.Fill(ds, name);
            mCmd.mEndCommand = DateTime.Now;
            mCmd.SaveLog();

            return result;
        }
        /// <summary>
        /// Disposes only the adapter; the OracleCommandEx stays with the caller.
        /// </summary>
        public void Dispose()
        {
            m_da.Dispose();
        }
    }
}
