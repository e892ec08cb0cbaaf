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

        /// <summary>The one-argument form: here every connection is given as a connection string.</summary>
        public static Database CreateDatabase(string strConnection)
        {
            return new Database(strConnection);
        }
    }

    public class Database
    {
        private readonly string strConnection;

        public Database(string strConnection)
        {
            this.strConnection = strConnection;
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
                if (values != null && values.Length > 0)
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
    }
}
