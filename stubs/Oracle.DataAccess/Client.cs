/*
 * Stand-in for Oracle's client (Oracle.DataAccess.Client) that runs on PostgreSQL through Npgsql.
 * The connection string is Npgsql's. Command text binds its :name placeholders to the parameters
 * of that name. A stored procedure is called as the PostgreSQL procedure of that name, with the
 * parameter names in lower case, since Oracle matches them regardless of case; an output
 * RefCursor parameter is an INOUT refcursor of that procedure, and OracleDataAdapter.Fill reads
 * the rows of that cursor.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// The types the library uses; 0, the type of a parameter added with its value alone, leaves
    /// the type to the value.
    /// </summary>
    public enum OracleDbType { Int32 = 1, Int64, Varchar2, Clob, Blob, Date, RefCursor }

    public class OracleConnection : IDisposable
    {
        internal readonly NpgsqlConnection Npgsql;

        public OracleConnection(string connectionString) { Npgsql = new NpgsqlConnection(connectionString); }
        public void Open() { Npgsql.Open(); }
        public void Close() { Npgsql.Close(); }
        public void Dispose() { Npgsql.Dispose(); }
        public OracleTransaction BeginTransaction() { return new OracleTransaction(Npgsql.BeginTransaction()); }
    }

    public class OracleTransaction
    {
        internal readonly NpgsqlTransaction Npgsql;

        internal OracleTransaction(NpgsqlTransaction transaction) { Npgsql = transaction; }
        public void Commit() { Npgsql.Commit(); }
        public void Rollback() { Npgsql.Rollback(); }
    }

    public class OracleParameter
    {
        private static readonly NpgsqlDbType[] NpgsqlTypes = { 0, NpgsqlDbType.Integer, NpgsqlDbType.Bigint,
            NpgsqlDbType.Varchar, NpgsqlDbType.Text, NpgsqlDbType.Bytea, NpgsqlDbType.Timestamp, NpgsqlDbType.Refcursor };

        public string ParameterName { get; set; }
        public object Value { get; set; }
        public OracleDbType OracleDbType { get; set; }
        /// <summary>
        /// Size is stored but ToNpgsql never passes it on, while ODP.NET uses it as the maximum
        /// size of a bound value, for example of an output Varchar2.
        /// </summary>
        public int Size { get; set; }
        public ParameterDirection Direction { get; set; }

        internal NpgsqlParameter ToNpgsql(bool procedure)
        {
            var parameter = new NpgsqlParameter(procedure ? ParameterName.ToLowerInvariant() : ParameterName, Value ?? DBNull.Value);
            parameter.Direction = Direction;
            if (OracleDbType != 0)
                parameter.NpgsqlDbType = NpgsqlTypes[(int)OracleDbType];
            return parameter;
        }
    }

    public class OracleParameterCollection : Collection<OracleParameter>
    {
        public OracleParameter this[string name]
        {
            get { return this.First(p => p.ParameterName == name); }
            set { this[IndexOf(this[name])] = value; }
        }

        public OracleParameter Add(string name, OracleDbType type, int size, object value, ParameterDirection direction)
        {
            var parameter = new OracleParameter { ParameterName = name, OracleDbType = type, Size = size, Value = value, Direction = direction };
            Add(parameter);
            return parameter;
        }

        public OracleParameter Add(string name, OracleDbType type, object value, ParameterDirection direction)
        {
            return Add(name, type, 0, value, direction);
        }

        public OracleParameter Add(string name, OracleDbType type, ParameterDirection direction)
        {
            return Add(name, type, 0, null, direction);
        }

        public OracleParameter Add(string name, object value)
        {
            return Add(name, 0, 0, value, ParameterDirection.Input);
        }
    }

    public class OracleCommand : IDisposable
    {
        public OracleCommand() : this(null, null) { }

        public OracleCommand(string commandText, OracleConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            CommandType = CommandType.Text;
            Parameters = new OracleParameterCollection();
        }

        public string CommandText { get; set; }
        public CommandType CommandType { get; set; }
        public OracleConnection Connection { get; set; }
        public OracleTransaction Transaction { get; set; }
        public OracleParameterCollection Parameters { get; private set; }

        public int ExecuteNonQuery()
        {
            using (var command = ToNpgsql()) return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (var command = ToNpgsql()) return command.ExecuteScalar();
        }

        /// <summary>
        /// Reads the rows at once, so that other commands can run on the connection while the
        /// reader is open, as they can on Oracle.
        /// </summary>
        public OracleDataReader ExecuteReader()
        {
            var table = new DataTable();
            new OracleDataAdapter(this).Fill(table);
            return new OracleDataReader(table.CreateDataReader());
        }

        /// <summary>
        /// Does nothing in this stub, unlike ODP.NET, where disposing the command frees its
        /// resources; here every Execute and Fill builds its own Npgsql command and disposes it.
        /// </summary>
        public void Dispose() { }

        /// <summary>
        /// Binds every parameter to its placeholder by name, whereas an ODP.NET command binds by
        /// position unless its BindByName is set, a property this stub does not have.
        /// </summary>
        internal NpgsqlCommand ToNpgsql()
        {
            var command = new NpgsqlCommand(CommandText, Connection.Npgsql, Transaction == null ? null : Transaction.Npgsql);
            command.CommandType = CommandType;
            foreach (var parameter in Parameters)
                command.Parameters.Add(parameter.ToNpgsql(CommandType == CommandType.StoredProcedure));
            return command;
        }
    }

    public class OracleDataReader : IDisposable
    {
        private readonly DataTableReader mReader;

        internal OracleDataReader(DataTableReader reader) { mReader = reader; }
        public bool Read() { return mReader.Read(); }
        public object this[string name] { get { return mReader[name]; } }
        public object this[int index] { get { return mReader[index]; } }
        public void Dispose() { mReader.Dispose(); }
    }

    public class OracleDataAdapter : IDisposable
    {
        private readonly OracleCommand mCommand;

        public OracleDataAdapter(OracleCommand command) { mCommand = command; }
        public int Fill(DataTable dataTable) { return Fill(adapter => adapter.Fill(dataTable)); }
        public int Fill(DataSet dataSet) { return Fill(adapter => adapter.Fill(dataSet)); }
        public int Fill(DataSet dataSet, string srcTable) { return Fill(adapter => adapter.Fill(dataSet, srcTable)); }
        /// <summary>
        /// Does nothing in this stub, unlike ODP.NET's adapter, whose Dispose frees its resources.
        /// </summary>
        public void Dispose() { }

        private int Fill(Func<NpgsqlDataAdapter, int> fill)
        {
            using (var command = mCommand.ToNpgsql())
            {
                var cursor = command.Parameters.FirstOrDefault(p => p.NpgsqlDbType == NpgsqlDbType.Refcursor && p.Direction != ParameterDirection.Input);
                if (cursor == null)
                    using (var adapter = new NpgsqlDataAdapter(command)) return fill(adapter);

                // A cursor lives only inside its transaction: the procedure opens it and its rows
                // are fetched in the same one.
                var connection = command.Connection;
                bool opened = connection.State == ConnectionState.Closed;
                if (opened) connection.Open();
                var transaction = mCommand.Transaction == null ? connection.BeginTransaction() : null;
                try
                {
                    command.ExecuteNonQuery();
                    int rows;
                    using (var fetch = new NpgsqlCommand("FETCH ALL FROM \"" + cursor.Value.ToString().Replace("\"", "\"\"") + "\"", connection))
                    using (var adapter = new NpgsqlDataAdapter(fetch))
                        rows = fill(adapter);
                    if (transaction != null) transaction.Commit();
                    return rows;
                }
                finally
                {
                    if (transaction != null) transaction.Dispose();
                    if (opened) connection.Close();
                }
            }
        }
    }
}
