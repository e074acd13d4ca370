/*
 * Runs the data layer against PostgreSQL through the Oracle client classes. It covers
 * OracleCommandEx for commands, readers, audit and call logging; CacheDb for DataSets and tables
 * kept in the web cache; and DBLib with ParameterCollection for named binding. Each test gets a
 * fresh instance. Its constructor turns logging off, recreates test_item with three rows and the
 * cursor procedure, empties the audit and log tables and drops cached test. entries, and Dispose
 * closes that instance's connection.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using cz.belletix.db;
using cz.belletix.isor.Utils;
using Oracle.DataAccess.Client;
using RM;
using Utils;
using Utils.Interfaces;
using Xunit;

/// <summary>
/// On the PostgreSQL database of App.config: cached queries through DBLib, Oracle
/// queries into a DataSet, and the audit and call log of OracleCommandEx.
/// </summary>
public class DatabaseTests : IDisposable
{
    /// <summary>
    /// Ordered by id, so the rows always come as jedna, dva, tři.
    /// </summary>
    const string SelectItems = "SELECT id, name FROM test_item ORDER BY id";
    /// <summary>
    /// One connection per test instance, closed in Dispose.
    /// </summary>
    readonly OracleConnection connection = Web.Connection();
    readonly User user = new User();

    public DatabaseTests()
    {
        // The query PgUrl gives the caller_url that the logging test expects, app/Test.aspx.
        Web.Request("PgUrl=app/Test.aspx");
        // Runs before the script, so that a logging flag left on by an earlier test is switched
        // off and its cached value dropped.
        SetLogging(0);
        // The procedure opens an INOUT refcursor over test_item, which the stored-procedure case
        // of SelectData reads. The TRUNCATE makes the audit and log counts start from zero.
        Execute("DROP TABLE IF EXISTS test_item; CREATE TABLE test_item (id integer, name varchar(20));"
            + "INSERT INTO test_item VALUES (1, 'jedna'), (2, 'dva'), (3, 'tři');"
            + "CREATE OR REPLACE PROCEDURE test_items(INOUT aCur refcursor) LANGUAGE plpgsql AS $$"
            + " BEGIN OPEN aCur FOR SELECT id, name FROM test_item ORDER BY id; END $$;"
            + "TRUNCATE rm_executed_command, rm_log_oracall");
        // Without this, a DataSet or list cached by an earlier test under the same key would be
        // returned instead of fresh rows.
        AppCache.ClearItems(key => key.StartsWith("test."));
    }

    public void Dispose() => connection.Dispose();

    /// <summary>
    /// nameValues alternates name and value, so it needs an even count. For example ("id", 4,
    /// "name", "čtyři") binds :id = 4 and :name = čtyři.
    /// </summary>
    OracleCommandEx Command(string sql, IUserIdentity identity, object[] nameValues)
    {
        var command = new OracleCommandEx(identity, sql, connection);
        for (int i = 0; i < nameValues.Length; i += 2)
            command.Parameters.Add((string)nameValues[i], nameValues[i + 1]);
        return command;
    }

    int Execute(string sql, IUserIdentity identity = null, params object[] nameValues)
    {
        using (var command = Command(sql, identity, nameValues))
            return command.ExecuteNonQuery();
    }

    object Scalar(string sql, params object[] nameValues)
    {
        using (var command = Command(sql, null, nameValues))
            return command.ExecuteScalar();
    }

    /// <summary>
    /// Besides writing the flag LOGGING_ORACALL, it drops the cache entry LoggingOraCall; the
    /// logging test relies on this for a change to take effect at once.
    /// </summary>
    void SetLogging(int value)
    {
        Execute("UPDATE rm_rcbparam SET ivalue = :value WHERE code = 'LOGGING_ORACALL'", null, "value", value);
        AppCache.Clear("LoggingOraCall");
    }

    /// <summary>
    /// The column is named in upper case while the SQL selects name; DataTable finds a column
    /// regardless of case when there is no exact match.
    /// </summary>
    static string[] Names(DataTable table) => table.Rows.Cast<DataRow>().Select(row => (string)row["NAME"]).ToArray();

    [Fact]
    public void OracleCommandExRunsNonQueryScalarAndReader()
    {
        Assert.Equal(1, Execute("INSERT INTO test_item VALUES (:id, :name)", user, "id", 4, "name", "čtyři"));
        // PostgreSQL's count(*) is bigint, hence the long 4L: three rows from the setup plus the
        // one just inserted.
        Assert.Equal(4L, Scalar("SELECT count(*) FROM test_item"));

        using (var command = new OracleCommandEx(user, "SELECT id, name FROM test_item WHERE id > :id ORDER BY id", connection))
        {
            // Binds :id = 2, so only ids 3 (tři) and 4 (čtyři) pass, and reader[0] of the last row
            // is the integer 4.
            command.Parameters.Add("id", OracleDbType.Int32, 2, ParameterDirection.Input);
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("tři", reader["NAME"]);
                Assert.True(reader.Read());
                Assert.Equal(4, reader[0]);
                Assert.False(reader.Read());
            }
        }
    }

    [Fact]
    public void SelectDataFillsDataSetFromTextAndFromProcedureCursor()
    {
        var text = CacheDb.SelectData(user, connection, SelectItems);
        var procedure = CacheDb.SelectData(user, connection, "test_items", CommandType.StoredProcedure);

        Assert.Equal(new[] { "jedna", "dva", "tři" }, Names(text.Tables[0]));
        Assert.Equal(new[] { "jedna", "dva", "tři" }, Names(procedure.Tables[0]));
        // TableDirect is expected to be refused with NotSupportedException.
        Assert.Throws<NotSupportedException>(() => CacheDb.SelectData(user, connection, "test_item", CommandType.TableDirect));
    }

    [Fact]
    public void GetDataKeepsDataSetInWebCache()
    {
        // The rows are deleted after the first call, so the second call can only return three rows
        // if it gets the cached DataSet back.
        var first = new CacheDb("test.dataset").GetData(user, connection, SelectItems, 5);
        Execute("DELETE FROM test_item");

        Assert.Same(first, new CacheDb("test.dataset").GetData(user, connection, SelectItems, 5));
        Assert.Equal(3, first.Tables[0].Rows.Count);
    }

    [Fact]
    public void GetDataThroughDBLibCachesTableUnderItsName()
    {
        var db = new DBLib(connection);
        var first = new CacheDb("test.table").GetData(db, SelectItems);

        Assert.Equal(new[] { "jedna", "dva", "tři" }, Names(first));
        // Different SQL under the same CacheDb name still returns the first table: the test
        // expects the cache entry to be found by that name alone.
        Assert.Same(first, new CacheDb("test.table").GetData(db, "SELECT name FROM test_item WHERE id = 1"));
    }

    [Fact]
    public void ParameterCollectionBindsNamedParameters()
    {
        var parameters = new ParameterCollection();
        parameters.Add("id", 2);
        parameters.Add("name", "tři");

        // :id = 2 matches dva and :name = tři matches tři, giving two rows in id order.
        var table = CacheDb.SelectData(new DBLib(connection), "SELECT id, name FROM test_item WHERE id = :id OR name = :name ORDER BY id", parameters);

        Assert.Equal(new[] { "dva", "tři" }, Names(table));
    }

    [Fact]
    public void GenericGetDataCachesTransformedListOnlyWithTransformItem()
    {
        var db = new DBLib(connection);
        // Each row maps to its name and the list is sorted, so jedna, dva, tři becomes dva, jedna,
        // tři, which is expected to be cached under test.list itself.
        var list = CacheDb.GetData("test.list", db, SelectItems, null, row => (string)row["name"],
            names => names.OrderBy(name => name).ToList());

        Assert.Equal(new List<string> { "dva", "jedna", "tři" }, list);
        Assert.Same(list, HttpContext.Current.Cache["test.list"]);

        // With neither transform the result is null and nothing is stored.
        Assert.Null(CacheDb.GetData<string>("test.none", db, SelectItems, null, null, null));
        Assert.Null(HttpContext.Current.Cache["test.none"]);
    }

    [Fact]
    public void CommandOfAdministratorAsAnotherUserIsAudited()
    {
        Execute("UPDATE test_item SET name = :name WHERE id = :id", user, "name", "one", "id", 1);
        Assert.Equal(0L, Scalar("SELECT count(*) FROM rm_executed_command"));

        // Only once the user acts for an administrator (IdAdminUser 3) does the test expect an
        // audit row; the identity 7 and name tester come from User.
        user.IdAdminUser = 3;
        Execute("UPDATE test_item SET name = :name WHERE id = :id", user, "name", "two", "id", 2);

        Assert.Equal(1L, Scalar("SELECT count(*) FROM rm_executed_command WHERE id_administrator = 3 AND id_new_identity = 7 AND user_name = 'tester'"));
        // The audit text lists the parameters in the order they were added.
        Assert.Equal("<?xml version=\"1.0\" encoding=\"windows-1250\"?>\n"
            + "<ExecutedCommand Name=\"UPDATE test_item SET name = :name WHERE id = :id\">\n"
            + "\t<Parameter Name=\"name\">two</Parameter>\n\t<Parameter Name=\"id\">2</Parameter>\n</ExecutedCommand>\n",
            Scalar("SELECT command_description FROM rm_executed_command"));
    }

    [Fact]
    public void CallsAreLoggedWhileDatabaseAsksForIt()
    {
        const string sql = "SELECT name FROM test_item WHERE id = :id";
        // Logging stays on for the lookups below as well. Each of them filters by command text, so
        // its own log row never matches.
        SetLogging(1);
        Assert.Equal("dva", Scalar(sql, "id", 2));
        using (var command = new OracleCommandEx(user, SelectItems, connection))
        using (var adapter = new OracleDataAdapterEx(command))
            adapter.Fill(new DataTable());

        using (var command = new OracleCommandEx(null, "SELECT params, caller_url, caller FROM rm_log_oracall WHERE command = :command", connection))
        {
            command.Parameters.Add("command", sql);
            using (var reader = command.ExecuteReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("<?xml version=\"1.0\" encoding=\"windows-1250\"?><CommandParams><Param><ParamName>id</ParamName>"
                    + "<ParamValue>2</ParamValue></Param></CommandParams>", reader["params"]);
                Assert.Equal("app/Test.aspx", reader["caller_url"]);
                // A command with a null identity is expected to be logged under the caller
                // notLogged, while the adapter's command with the user is logged as tester.
                Assert.Equal("notLogged", reader["caller"]);
                Assert.False(reader.Read());
            }
        }
        Assert.Equal(1L, Scalar("SELECT count(*) FROM rm_log_oracall WHERE command = :command AND caller = 'tester'", "command", SelectItems));

        SetLogging(0);
        Scalar(sql, "id", 1);
        // With logging off, the second run of sql adds no row, so the count stays 1.
        Assert.Equal(1L, Scalar("SELECT count(*) FROM rm_log_oracall WHERE command = :command", "command", sql));
    }
}
