// Stand-in for SQL Server (System.Data.SqlClient), which cannot be had on these machines:
// the provider factory, parameters, transaction and data adapter of a small ADO.NET provider
// that hands the work to SQLite through Mono.Data.Sqlite.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public sealed class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() { return new StandInConnection(); }
        public override DbCommand CreateCommand() { return new StandInCommand(); }
        public override DbParameter CreateParameter() { return new StandInParameter(); }
        public override DbDataAdapter CreateDataAdapter() { return new StandInDataAdapter(); }
    }

    /// <summary>
    /// This adapter has no constructors taking a command or select text, unlike SqlDataAdapter.
    /// </summary>
    public class StandInDataAdapter : DbDataAdapter
    {
    }

    /// <summary>
    /// Own parameter type: Mono's SqliteParameter refuses Direction = Output.
    /// </summary>
    public class StandInParameter : DbParameter
    {
        /// <summary>
        /// DbType is not inferred from Value as SqlParameter does it; it stays at its default until
        /// it is set.
        /// </summary>
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public class StandInParameterCollection : DbParameterCollection
    {
        private readonly List<DbParameter> mList = new List<DbParameter>();

        public override int Count { get { return mList.Count; } }
        public override object SyncRoot { get { return mList; } }
        /// <summary>
        /// Any DbParameter is accepted, where SqlParameterCollection throws for parameters that are
        /// not SqlParameter.
        /// </summary>
        public override int Add(object value) { mList.Add((DbParameter)value); return mList.Count - 1; }
        public override void AddRange(Array values) { foreach (object value in values) Add(value); }
        public override void Clear() { mList.Clear(); }
        public override bool Contains(object value) { return mList.Contains((DbParameter)value); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)mList).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return mList.GetEnumerator(); }
        public override int IndexOf(object value) { return mList.IndexOf((DbParameter)value); }
        public override int IndexOf(string parameterName) { return mList.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase)); }
        public override void Insert(int index, object value) { mList.Insert(index, (DbParameter)value); }
        public override void Remove(object value) { mList.Remove((DbParameter)value); }
        public override void RemoveAt(int index) { mList.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return mList[index]; }
        /// <summary>
        /// A missing name gives ArgumentOutOfRangeException from the list, where
        /// SqlParameterCollection throws IndexOutOfRangeException.
        /// </summary>
        protected override DbParameter GetParameter(string parameterName) { return mList[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { mList[index] = value; }
        protected override void SetParameter(string parameterName, DbParameter value) { mList[IndexOf(parameterName)] = value; }
    }

    public class StandInTransaction : DbTransaction
    {
        private readonly StandInConnection mConnection;

        internal StandInTransaction(StandInConnection connection, SqliteTransaction inner)
        {
            mConnection = connection;
            Inner = inner;
        }

        internal SqliteTransaction Inner { get; private set; }

        public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
        protected override DbConnection DbConnection { get { return Inner.Connection == null ? null : mConnection; } }
        public override void Commit() { Inner.Commit(); }
        public override void Rollback() { Inner.Rollback(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
