/*
 * Static helpers that run SQL text or stored procedures and return either a DataTable or a lazily
 * built sequence of mapped rows. Every method except the DataTable reader takes a connection
 * string, chooses its branch from ApplicationConfig.dbType, and opens and releases its own
 * SqlConnection. The DataTable reader instead receives a DbConnection and gets a matching data
 * adapter from Adapter, based on the connection's type name. Command errors are rethrown to the
 * caller, except in Check_DB_Connection, which turns any failure into false.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using MySql.Data.MySqlClient;

namespace HelpClass
{
    public class DBOperation
    {
        /// <summary>
        /// Opens the connection if it is not already open, fills a table through an adapter that
        /// matches the connection type, and returns that table. When the query yields no rows it
        /// returns null rather than an empty table, so callers must check for null.
        /// </summary>
        public static DataTable ExecuteReader(DbConnection conn, string sql)
        {
            DataTable table = new DataTable();
            DbCommand cmd = null;
            if (conn.State != ConnectionState.Open)
            {
                conn.Open();
            }


            cmd = conn.CreateCommand();
            cmd.Connection = conn;
            cmd.CommandTimeout = 30;
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = sql;

            // The first three letters of the type name select the adapter: SqlConnection gives
            // "Sql" and MySqlConnection gives "MyS".
            DbDataAdapter adapter = Adapter(conn.GetType().Name.Substring(0, 3));
            try
            {
                adapter.SelectCommand = cmd;
                adapter.Fill(table);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                cmd.Dispose();
                // The connection is disposed here whether the fill succeeds or fails, so the
                // connection object passed in cannot be reused after this call.
                conn.Dispose();
            }
            if (table.Rows.Count > 0)
            {
                return table;
            }
            else return null;

        }
        ///<summary>
        /// 测试数据库连接
        ///</summary>
        public static bool Check_DB_Connection(string conn)
        {
            // Returns false unless dbType is SQL Server and the connection opens. Any exception,
            // whether from a bad string, an unreachable server or a rejected login, is swallowed
            // and becomes that false.
            bool boolCanConn = false;
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                {
                    try
                    {
                        connection.Open();
                        connection.Close();
                        boolCanConn = true;
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return boolCanConn;
        }

        /// <summary>
        /// Runs one SQL text statement on a new SQL Server connection, which the using blocks
        /// close. Failures propagate to the caller.
        /// </summary>
        public static void ExecuteNonQuery(string conn, string sql)
        {
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                using (SqlCommand commCmd = connection.CreateCommand())
                {
                    try
                    {
                        commCmd.CommandType = CommandType.Text;
                        commCmd.CommandText = sql;
                        connection.Open();
                        commCmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else if (ApplicationConfig.dbType == DataBaseType.Oracle)
            {

            }


        }

        /// <summary>
        /// Calls a stored procedure, adding each dictionary entry as a parameter named by its key;
        /// a null dictionary means no parameters. The connection opens before the command is built,
        /// so an unreachable server fails before any parameter is added.
        /// </summary>
        public static void ExecuteNonQuery(string conn, string spName, Dictionary<string, object> prms)
        {
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                {
                    connection.Open();
                    SqlCommand commCmd = connection.CreateCommand();
                    commCmd.CommandType = CommandType.StoredProcedure;
                    commCmd.CommandText = spName;
                    if (prms != null)
                    {
                        foreach (var v in prms)
                            commCmd.Parameters.Add(new SqlParameter(v.Key, v.Value));
                    }

                    try
                    {
                        commCmd.ExecuteNonQuery();
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else if (ApplicationConfig.dbType == DataBaseType.Oracle)
            {

            }


        }

        /// <summary>
        /// Runs SQL text inside one transaction and rolls it back on any exception, so a statement
        /// batch that fails part way leaves none of its changes committed.
        /// </summary>
        public static void ExecuteNonQueryWithTransaction(string conn, string sql)
        {
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                using (SqlCommand commCmd = connection.CreateCommand())
                {
                    SqlTransaction trans = null;
                    try
                    {
                        connection.Open();
                        trans = connection.BeginTransaction();
                        commCmd.CommandType = CommandType.Text;
                        commCmd.CommandText = sql;
                        commCmd.Transaction = trans;
                        commCmd.ExecuteNonQuery();
                        trans.Commit();
                    }
                    catch (Exception)
                    {
                        // trans is still null when Open or BeginTransaction throws, and then there
                        // is nothing to roll back. The original exception is rethrown in either
                        // case.
                        if (trans != null)
                        {
                            trans.Rollback();
                        }
                        throw;
                    }
                }
            }
            else if (ApplicationConfig.dbType == DataBaseType.Oracle)
            {
            }

        }

        /// <summary>
        /// This is an iterator, so nothing runs, not even opening the connection, until the caller
        /// starts enumerating. copyRow is called once per row while the reader sits on that row, so
        /// it must copy values out instead of keeping the IDataRecord.
        /// </summary>
        public static IEnumerable<T> ExecuteReader<T>(string conn, string spName, Dictionary<string, object> prms, Func<IDataRecord, T> copyRow)
        {
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                {
                    connection.Open();
                    SqlCommand commCmd = connection.CreateCommand();
                    commCmd.CommandType = CommandType.StoredProcedure;
                    commCmd.CommandText = spName;
                    if (prms != null)
                    {
                        foreach (var v in prms)
                            commCmd.Parameters.Add(new SqlParameter(v.Key, v.Value));
                    }

                    using (var reader = commCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // The connection stays open between yields. A caller that stops early
                            // must dispose the enumerator, as foreach does, so that the using
                            // blocks close the reader and connection.
                            yield return copyRow(reader);
                        }
                        reader.Close();
                        reader.Dispose();
                        commCmd.Dispose();
                        connection.Dispose();
                        yield break;
                    }


                }


            }
            else if (ApplicationConfig.dbType == DataBaseType.Oracle)
            {

            }


        }
        /// <summary>
        /// Uses the same lazy, row-by-row enumeration as the stored-procedure overload, but runs
        /// plain SQL text with no parameters. The connection opens only when enumeration begins.
        /// </summary>
        public static IEnumerable<T> ExecuteReader<T>(string conn, string sql, Func<IDataRecord, T> copyRow)
        {
            if (ApplicationConfig.dbType == DataBaseType.MySQL)
            {

            }
            else if (ApplicationConfig.dbType == DataBaseType.SQLServer)
            {
                using (SqlConnection connection = new SqlConnection(conn))
                {
                    SqlCommand commCmd = new SqlCommand(sql, connection);
                    commCmd.CommandType = CommandType.Text;


                    connection.Open();
                    using (var reader = commCmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            yield return copyRow(reader);
                        }
                        reader.Close();
                        yield break;
                    }

                }
            }
            else if (ApplicationConfig.dbType == DataBaseType.Oracle)
            {

            }


        }
        /// <summary>
        /// One field per thread, overwritten on every call on that thread; an unknown prefix
        /// returns whatever adapter the thread's previous call left, or null on its first call.
        /// </summary>
        [ThreadStatic]
        private static DbDataAdapter _Adapter = null;
        private static DbDataAdapter Adapter(string strDBType)
        {
            if (strDBType == "Sql")
            {
                _Adapter = new SqlDataAdapter();
            }
            else if (strDBType == "MyS")
            {
                _Adapter = new MySqlDataAdapter();
            }
            return _Adapter;
        }

    }
}
