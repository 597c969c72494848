// Stand-in for the mobile data-access block's Microsoft.Practices.Mobile.DataAccess.SqlDatabase,
// which no registry serves: one connection, commands run over the SQL Server Compact stand-in.
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;

namespace Microsoft.Practices.Mobile.DataAccess
{
    public class SqlDatabase : IDisposable
    {
        private readonly SqlCeConnection connection;

        public SqlDatabase(string connectionString)
        {
            connection = new SqlCeConnection(connectionString);
        }

        /// <summary>
        /// The shared connection, opened on first use.
        /// </summary>
        public DbConnection GetConnection()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
            return connection;
        }

        public DbParameter CreateParameter(string name, object value)
        {
            using (SqlCeCommand command = new SqlCeCommand())
            {
                DbParameter parameter = command.CreateParameter();
                parameter.ParameterName = name;
                parameter.Value = value ?? DBNull.Value;
                return parameter;
            }
        }

        private DbCommand Prepare(DbCommand command, DbParameter[] parameters)
        {
            command.Connection = GetConnection();
            command.Parameters.Clear();
            if (parameters != null)
                command.Parameters.AddRange(parameters);
            return command;
        }

        public object ExecuteScalar(string sql, DbParameter[] parameters)
        {
            using (DbCommand command = Prepare(new SqlCeCommand(sql), parameters))
                return command.ExecuteScalar();
        }

        public int ExecuteNonQuery(string sql, DbParameter[] parameters)
        {
            using (DbCommand command = new SqlCeCommand(sql))
                return ExecuteNonQuery(command, parameters);
        }

        public int ExecuteNonQuery(DbCommand command, DbParameter[] parameters)
        {
            return Prepare(command, parameters).ExecuteNonQuery();
        }

        public DbDataReader ExecuteReader(DbCommand command, DbParameter[] parameters)
        {
            return Prepare(command, parameters).ExecuteReader();
        }

        public void Dispose()
        {
            connection.Dispose();
        }
    }
}
