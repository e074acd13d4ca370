/*
 * Gives access to the parameter collection of one Oracle command, which OracleCommandEx supplies.
 * Both indexers and all four Add overloads pass straight through to that collection. Nothing is
 * stored here, so Count and every lookup reflect the command's current parameters.
 */
using Oracle.DataAccess.Client;
using System.Data;

namespace RM
{
    public class OracleCommandParametersEx
    {
        private OracleCommand m_cmd;
        public int Count { get { return m_cmd.Parameters.Count; } }

        public OracleCommandParametersEx(OracleCommand cmd)
        {
            m_cmd = cmd;
        }

        public OracleParameter this[string name]
        {
            get
            {
                return m_cmd.Parameters[name];
            }
            set
            {
                m_cmd.Parameters[name] = value;
            }
        }
        public OracleParameter this[int index]
        {
            get
            {
                return m_cmd.Parameters[index];
            }
            set
            {
                m_cmd.Parameters[index] = value;
            }
        }

        /// <summary>
        /// Size matters for strings: OracleCommandEx.SaveLog replaces Varchar2 values whose Size
        /// exceeds 500 with ParamTooLong.
        /// </summary>
        public OracleParameter Add(string name, OracleDbType parameterType, int size, object val, ParameterDirection dir)
        {
            return m_cmd.Parameters.Add(name, parameterType, size, val, dir);
        }
        public OracleParameter Add(string name, OracleDbType parameterType, object val, ParameterDirection dir)
        {
            return m_cmd.Parameters.Add(name, parameterType, val, dir);
        }
        public OracleParameter Add(string name, OracleDbType parameterType, ParameterDirection dir)
        {
            return m_cmd.Parameters.Add(name, parameterType, dir);
        }
        public OracleParameter Add(string name, object val)
        {
            return m_cmd.Parameters.Add(name, val);
        }
    }
}
