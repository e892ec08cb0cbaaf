// Stand-in for the maker's variant of Microsoft.Practices.EnterpriseLibrary.Data: runs stored
// procedures and raw statements on MariaDB through MySqlConnector.
using System;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public static class DatabaseFactory
    {
        /// <summary>The bool tells that the first argument is a connection string, not a name.</summary>
        public static Database CreateDatabase(string strConnection, bool blIsConnectionString)
        {
            return new Database(strConnection);
        }

        /// <summary>src passes connection strings here too (the template's and the web administration's).</summary>
        public static Database CreateDatabase(string strConnection)
        {
            return new Database(strConnection);
        }
    }

    public class Database
    {
        private readonly string strConnection;

        /// <summary>Every connection string reaches the one database that web.config names, whatever server it carries.</summary>
        public Database(string strConnection)
        {
            this.strConnection = System.Configuration.ConfigurationManager.AppSettings["WEBADMIN_CONN_STRING"];
        }

        /// <summary>Calls the stored procedure with its parameters set by position; every result set is a table.</summary>
        public DataSet ExecuteDataSet(string strProcedure, params object[] values)
        {
            return Run(strProcedure, values, cmd =>
            {
                DataSet ds = new DataSet();
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                {
                    adapter.Fill(ds);
                }
                return ds;
            });
        }

        /// <summary>Runs a raw statement; "EXEC name args" becomes "CALL name(args)".</summary>
        public DataSet ExecuteDataSet(CommandType commandType, string strCommandText)
        {
            using (MySqlConnection con = new MySqlConnection(strConnection))
            using (MySqlCommand cmd = new MySqlCommand(ToMySql(strCommandText), con))
            {
                con.Open();
                DataSet ds = new DataSet();
                using (MySqlDataAdapter adapter = new MySqlDataAdapter(cmd))
                {
                    adapter.Fill(ds);
                }
                return ds;
            }
        }

        public int ExecuteNonQuery(string strProcedure, params object[] values)
        {
            return Run(strProcedure, values, cmd => cmd.ExecuteNonQuery());
        }

        public object ExecuteScalar(string strProcedure, params object[] values)
        {
            return Run(strProcedure, values, cmd =>
            {
                object value = cmd.ExecuteScalar();
                return value == DBNull.Value ? null : value;
            });
        }

        private T Run<T>(string strProcedure, object[] values, Func<MySqlCommand, T> execute)
        {
            using (MySqlConnection con = new MySqlConnection(strConnection))
            using (MySqlCommand cmd = new MySqlCommand(strProcedure, con))
            {
                con.Open();
                cmd.CommandType = CommandType.StoredProcedure;
                // Parameters a call leaves out are NULL, where SQL Server would take their defaults.
                if (values != null)
                {
                    MySqlCommandBuilder.DeriveParameters(cmd);
                    int i = 0;
                    foreach (MySqlParameter param in cmd.Parameters)
                    {
                        if (param.Direction == ParameterDirection.Input || param.Direction == ParameterDirection.InputOutput)
                        {
                            param.Value = i < values.Length && values[i] != null ? values[i] : DBNull.Value;
                            i++;
                        }
                    }
                }
                return execute(cmd);
            }
        }

        private static string ToMySql(string strCommandText)
        {
            Match m = Regex.Match(strCommandText.Trim(), @"^EXEC(?:UTE)?\s+(\w+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return m.Success ? "CALL " + m.Groups[1].Value + "(" + m.Groups[2].Value + ")" : strCommandText;
        }

        /// <summary>Calls the stored procedure; a reader over its first result set.</summary>
        public System.Data.Common.DbDataReader ExecuteReader(string strProcedure, params object[] values)
        {
            return ExecuteDataSet(strProcedure, values).Tables[0].CreateDataReader();
        }
    }
}
