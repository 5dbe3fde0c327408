// Stand-in for System.Data.SqlServerCe (SQL Server Compact, not available here). It hands every
// call on to System.Data.SQLite: the database is the SQLite file named by "Data Source=" (the
// password is ignored), and the SQL Server CE dialect the code uses is rewritten to SQLite's
// before each execution (see SqlCeDialect). Only the members the code calls are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : DbConnection
    {
        private string connectionString = "";
        internal SQLiteConnection Inner;
        // SQL CE ends the readers of a connection when it closes; a SQLite reader left open would
        // keep the file locked.
        internal readonly List<SqlCeDataReader> Readers = new List<SqlCeDataReader>();

        public SqlCeConnection() { }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value ?? ""; }
        }

        public override string Database => "";
        public override string DataSource => new DbConnectionStringBuilder { ConnectionString = connectionString }.TryGetValue("Data Source", out object path) ? Convert.ToString(path) : "";
        public override string ServerVersion => "4.0";
        public override ConnectionState State => Inner?.State ?? ConnectionState.Closed;

        public override void Open()
        {
            // SQL Server CE opens an existing file only; the code's Windows paths use '\'.
            string path = DataSource.Replace('\\', '/');
            Inner = new SQLiteConnection("Data Source=" + path + ";FailIfMissing=True");
            Inner.Open();
        }

        public override void Close()
        {
            CloseReaders();
            Inner?.Close();
        }

        private void CloseReaders()
        {
            foreach (SqlCeDataReader reader in Readers.ToArray())
                reader.Close();
            Readers.Clear();
        }

        public new SqlCeCommand CreateCommand() => new SqlCeCommand { Connection = this };

        protected override DbCommand CreateDbCommand() => CreateCommand();

        /// <summary>
        /// The transaction handed back is SQLite's own transaction object, where SQL Server CE
        /// returns a SqlCeTransaction.
        /// </summary>
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction(isolationLevel);

        public override void ChangeDatabase(string databaseName) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseReaders();
                Inner?.Dispose();
                Inner = null;
            }
            base.Dispose(disposing);
        }
    }

    public class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();

        public SqlCeCommand() { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        public new SqlCeConnection Connection { get; set; }
        public new SqlCeParameterCollection Parameters => parameters;

        protected override DbConnection DbConnection
        {
            get { return Connection; }
            set { Connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection => parameters;
        protected override DbTransaction DbTransaction { get; set; }

        // A new SQLite command for every execution, so the code may change this command's text
        // and parameters while a reader from an earlier execution is still open.
        private SQLiteCommand ToSQLite()
        {
            string text = SqlCeDialect.Translate(CommandText);
            var command = new SQLiteCommand(text, Connection.Inner);
            // SQL Server CE matches parameter names without regard to case, SQLite with it: bind
            // each under the spelling the text uses.
            foreach (SqlCeParameter parameter in parameters)
            {
                var used = System.Text.RegularExpressions.Regex.Match(text, System.Text.RegularExpressions.Regex.Escape(parameter.ParameterName) + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                command.Parameters.AddWithValue(used.Success ? used.Value : parameter.ParameterName, parameter.Value ?? DBNull.Value);
            }
            return command;
        }

        public override int ExecuteNonQuery()
        {
            if (SqlCeDialect.IsNoOp(CommandText))
                return 0;
            using (var command = ToSQLite())
                return command.ExecuteNonQuery();
        }

        public override object ExecuteScalar()
        {
            using (var command = ToSQLite())
                return SqlCeDialect.ToSqlCeValue(command.ExecuteScalar(), null);
        }

        public new SqlCeDataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);

        public new SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            var command = ToSQLite();
            var reader = new SqlCeDataReader(command, command.ExecuteReader(behavior));
            Connection.Readers.Add(reader);
            return reader;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior) => ExecuteReader(behavior);

        protected override DbParameter CreateDbParameter() => new SqlCeParameter();

        public override void Prepare() { }

        public override void Cancel() { }
    }

    public class SqlCeParameter : DbParameter
    {
        public SqlCeParameter() { }

        public SqlCeParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        /// <summary>
        /// The SqlDbType argument is ignored here and the parameter keeps no type, whereas SQL
        /// Server CE's constructor sets it as the parameter's type.
        /// </summary>
        public SqlCeParameter(string parameterName, SqlDbType dbType, int size)
        {
            ParameterName = parameterName;
            Size = size;
        }

        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType() { }
    }

    public class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> items = new List<SqlCeParameter>();

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            var parameter = new SqlCeParameter(parameterName, value);
            items.Add(parameter);
            return parameter;
        }

        public SqlCeParameter Add(SqlCeParameter parameter)
        {
            items.Add(parameter);
            return parameter;
        }

        public override int Add(object value)
        {
            items.Add((SqlCeParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values)
                Add(value);
        }

        public override void Clear() => items.Clear();
        public override bool Contains(object value) => items.Contains(value as SqlCeParameter);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
        public override int Count => items.Count;
        public override IEnumerator GetEnumerator() => items.GetEnumerator();
        public override int IndexOf(object value) => items.IndexOf(value as SqlCeParameter);
        public override int IndexOf(string parameterName) => items.FindIndex(p => p.ParameterName == parameterName);
        public override void Insert(int index, object value) => items.Insert(index, (SqlCeParameter)value);
        public override bool IsFixedSize => false;
        public override bool IsReadOnly => false;
        public override bool IsSynchronized => false;
        public override void Remove(object value) => items.Remove(value as SqlCeParameter);
        public override void RemoveAt(int index) => items.RemoveAt(index);
        public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
        public override object SyncRoot => items;
        protected override DbParameter GetParameter(int index) => items[index];
        protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
        protected override void SetParameter(int index, DbParameter value) => items[index] = (SqlCeParameter)value;
        protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (SqlCeParameter)value;
    }

    public class SqlCeDataReader : DbDataReader
    {
        private readonly SQLiteCommand command;
        private readonly SQLiteDataReader inner;

        internal SqlCeDataReader(SQLiteCommand command, SQLiteDataReader inner)
        {
            this.command = command;
            this.inner = inner;
        }

        public override object this[int ordinal] => GetValue(ordinal);
        public override object this[string name] => GetValue(GetOrdinal(name));
        public override int Depth => inner.Depth;
        public override int FieldCount => inner.FieldCount;
        public override bool HasRows => inner.HasRows;
        public override bool IsClosed => inner.IsClosed;
        public override int RecordsAffected => inner.RecordsAffected;

        public override object GetValue(int ordinal) => SqlCeDialect.ToSqlCeValue(inner.GetValue(ordinal), inner.GetDataTypeName(ordinal));

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++)
                values[i] = GetValue(i);
            return count;
        }

        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);
        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        public override char GetChar(int ordinal) => inner.GetChar(ordinal);
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);
        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);
        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);
        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);
        public override IEnumerator GetEnumerator() => new DbEnumerator(this);
        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);
        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);
        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);
        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);
        /// <summary>
        /// Converts whatever value the column holds to an int, where SQL Server CE's reader throws
        /// InvalidCastException when the column is of another type.
        /// </summary>
        public override int GetInt32(int ordinal) => Convert.ToInt32(inner.GetValue(ordinal));
        /// <summary>
        /// Like GetInt32, converts any stored value to a long instead of throwing
        /// InvalidCastException on a column of another type as SQL Server CE does.
        /// </summary>
        public override long GetInt64(int ordinal) => Convert.ToInt64(inner.GetValue(ordinal));
        public override string GetName(int ordinal) => inner.GetName(ordinal);
        public override int GetOrdinal(string name) => inner.GetOrdinal(name);
        /// <summary>
        /// Turns any column value into text through Convert.ToString, where SQL Server CE's reader
        /// throws InvalidCastException for a column that is not a string type.
        /// </summary>
        public override string GetString(int ordinal) => Convert.ToString(inner.GetValue(ordinal));
        public override DataTable GetSchemaTable() => inner.GetSchemaTable();
        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
        public override bool NextResult() => inner.NextResult();
        public override bool Read() => inner.Read();

        public override void Close()
        {
            inner.Close();
            command.Dispose();
        }
    }

    public class SqlCeDataAdapter : DbDataAdapter
    {
        public SqlCeDataAdapter() { }

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }

        public new SqlCeCommand SelectCommand
        {
            get { return (SqlCeCommand)base.SelectCommand; }
            set { base.SelectCommand = value; }
        }
    }
}
