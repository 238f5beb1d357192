/*
 * Runs raw SQL against a SQLite file named by dbName, defaulting to ProductLog.db, in the
 * process's current directory. ExecuteReader leaves the connection open for the returned reader.
 * ExecuteSql opens, runs and closes its own connection on each call. Both rethrow SQLite errors as
 * plain exceptions that carry only the message.
 */
using System;
using System.Data;
using System.Data.SQLite;

namespace Garretor.Product
{
    public class SQLiteHelper
    {
        /// <summary>
        /// Rebuilt on every read, so changes to dbName or to the current directory apply to the
        /// next connection.
        /// </summary>
        public string connectionString
        {
            get
            {
                return CreateConnectionString();
            }
        }
        public string dbName = "ProductLog.db";

        public SQLiteHelper()
        {
        }
        public SQLiteHelper(string dbName)
        {
            this.dbName = dbName;
        }

        /// <summary>
        /// 创建连接字符串
        /// </summary>
        /// <returns></returns>
        string CreateConnectionString()
        {
            // A rooted dbName makes Path.Combine ignore the current directory.
            return @"data source=" + System.IO.Path.Combine(Environment.CurrentDirectory, dbName) + ";version=3;";
        }

        /// <summary>
        /// 执行查询，返回SQLiteDataReader
        /// </summary>
        /// <param name="strSQL">SQL语句</param>
        /// <returns>SQLiteDataReader</returns>
        public SQLiteDataReader ExecuteReader(string strSQL)
        {
            // The caller owns the returned reader and must close it. CloseConnection then closes
            // this connection too, since nothing else holds it.
            SQLiteConnection connection = new SQLiteConnection(connectionString);
            SQLiteCommand cmd = new SQLiteCommand(strSQL, connection);
            try
            {
                connection.Open();
                return cmd.ExecuteReader(CommandBehavior.CloseConnection);
            }
            catch (System.Data.SQLite.SQLiteException e)
            {
                // On failure the connection is disposed here, because no reader exists to close
                // it.
                connection.Dispose();
                throw new Exception(e.Message);
            }
        }
        public int ExecuteSql(string SQLString, params SQLiteParameter[] cmdParms)
        {
            using (SQLiteConnection connection = new SQLiteConnection(connectionString))
            {
                using (SQLiteCommand cmd = new SQLiteCommand())
                {
                    try
                    {
                        PrepareCommand(cmd, connection, null, SQLString, cmdParms);
                        int rows = cmd.ExecuteNonQuery();
                        // Clearing the parameters detaches them from this command, so the same
                        // parameter objects can be passed to a later call.
                        cmd.Parameters.Clear();
                        return rows;
                    }
                    catch (System.Data.SQLite.SQLiteException E)
                    {
                        throw new Exception(E.Message);
                    }
                }
            }
        }


        /// <summary>
        /// 执行语句前的预备
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="conn"></param>
        /// <param name="trans"></param>
        /// <param name="cmdText"></param>
        /// <param name="cmdParms"></param>        
        private void PrepareCommand(SQLiteCommand cmd, SQLiteConnection conn, SQLiteTransaction trans, string cmdText, SQLiteParameter[] cmdParms)
        {
            // Opening only when closed lets a caller pass an already open connection. ExecuteSql
            // always passes a new, closed one and no transaction.
            if (conn.State != ConnectionState.Open)
                conn.Open();
            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            if (trans != null)
                cmd.Transaction = trans;
            cmd.CommandType = CommandType.Text;
            // A null array adds no parameters. Calling ExecuteSql with no parameter arguments
            // passes an empty array.
            if (cmdParms != null)
            {
                foreach (SQLiteParameter parameter in cmdParms)
                    cmd.Parameters.Add(parameter);
            }
        }
    }
}
