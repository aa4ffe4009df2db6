/*
 * Tests DBBase's choice of connection and its transaction and output-parameter helpers through two
 * small subclasses. A table created through SecondDb cannot be found through DefaultDb, which
 * shows the two get different databases. The second test recreates table T and inserts once in a
 * transaction that succeeds and once in one that throws. It then counts the rows through an output
 * parameter.
 */
using System;
using System.Data;
using System.Data.Common;
using DataConnection;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Gets the default connection: no classconn entry names it.
    /// </summary>
    public class DefaultDb : DBBase
    {
        public object Scalar(string sql) { return ExecuteScalar(CommandType.Text, sql); }
    }

    /// <summary>
    /// Named by the classconn entry of the tests' dbconfig.config, so it gets the "second" connection.
    /// </summary>
    public class SecondDb : DBBase
    {
        public object Scalar(string sql) { return ExecuteScalar(CommandType.Text, sql); }

        public int Run(string sql) { return ExecuteNonQuery(CommandType.Text, sql); }

        public int InsertInTransaction(bool fail)
        {
            // The test expects 1 when the delegate returns, and -1, the value passed after the
            // delegate, when it throws, with only the first insert kept.
            return ExecuteTran(tran =>
            {
                ExecuteNonQuery(tran, CommandType.Text, "INSERT INTO T(x) VALUES(1)");
                if (fail) throw new InvalidOperationException("fail");
                return 1;
            }, -1, ex => { });
        }

        public int CountWithOutput()
        {
            // With one row x = 1 and @Min = 1 the count is 1, and the test expects ExecuteReturn
            // to give back that value of @C.
            return ExecuteReturn(CommandType.Text, "SELECT @C = COUNT(0) FROM T WHERE x >= @Min",
                new DbParameter[] { MakeInParam("@Min", DbType.Int32, 1), MakeOutParam("@C", DbType.Int32) });
        }
    }

    public class DataConnectionTests
    {
        [Fact]
        public void ClassconnGivesTheNamedConnectionAndOthersTheDefault()
        {
            SecondDb second = new SecondDb();
            second.Run("CREATE TABLE IF NOT EXISTS OnlySecond(x INT)");
            // COUNT(*) comes back as a long through this provider, hence 0L.
            Assert.Equal(0L, second.Scalar("SELECT COUNT(*) FROM OnlySecond"));
            Assert.ThrowsAny<Exception>(() => new DefaultDb().Scalar("SELECT COUNT(*) FROM OnlySecond"));
        }

        [Fact]
        public void TransactionsCommitOrRollBackAndOutputParametersAreRead()
        {
            SecondDb db = new SecondDb();
            db.Run("DROP TABLE IF EXISTS T");
            db.Run("CREATE TABLE T(x INT)");
            Assert.Equal(1, db.InsertInTransaction(false));
            Assert.Equal(-1, db.InsertInTransaction(true));
            Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM T"));
            Assert.Equal(1, db.CountWithOutput());
        }
    }
}
