// Stand-in for the relay service's client (ObvezoReptServBLClient), whose server and Oracle database
// are not to be had here. It runs each query on SQLite through Mono.Data.Sqlite, made from
// stubs/schema.sql, and gives SQLite the two Oracle forms that the queries use: DECODE, and
// CONNECT BY ... START WITH with PRIOR and LEVEL. Compiled into the main assembly, as a service
// reference's generated client is.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace WPFExcelReport
{
    public class ObvezoReptServBLClient
    {
        private static readonly Regex ConnectBy = new Regex(
            @"^\s*SELECT\s+(.*?)\s+FROM\s+(.*?)\s+CONNECT\s+BY\s+(.*?)\s+START\s+WITH\s+(.*)$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase);
        private static readonly Regex ConnectByColumn = new Regex(
            @"(?<![.:])\b(PRIOR\s+)?(?!AND\b|OR\b|PRIOR\b)([A-Za-z_]\w*)", RegexOptions.IgnoreCase);
        private readonly string connectionString;

        static ObvezoReptServBLClient()
        {
            SqliteFunction.RegisterFunction(typeof(Decode));
        }

        public ObvezoReptServBLClient(string connectionString)
        {
            this.connectionString = connectionString;
        }

        /// <summary>
        /// Runs the SQL with its named parameters and answers the rows as a DataSet.
        /// </summary>
        public DataSet Query(string sql, Dictionary<String, Object> parameters)
        {
            using (SqliteConnection connection = new SqliteConnection(connectionString))
            using (SqliteCommand command = new SqliteCommand(ToSqlite(sql), connection))
            {
                foreach (KeyValuePair<String, Object> parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value);
                }
                DataSet dsReturn = new DataSet();
                new SqliteDataAdapter(command).Fill(dsReturn);
                return dsReturn;
            }
        }

        /// <summary>
        /// CONNECT BY over the joined rows becomes a recursive query: LEVEL 1 at the START WITH
        /// rows, then each row whose keys match its PRIOR row's, depth first as on Oracle.
        /// </summary>
        private static string ToSqlite(string sql)
        {
            return ConnectBy.Replace(sql, m =>
                "WITH RECURSIVE j AS (SELECT * FROM " + m.Groups[2].Value + "), "
                + "t AS (SELECT 1 AS LEVEL, j.* FROM j WHERE " + m.Groups[4].Value
                + " UNION ALL SELECT p.LEVEL + 1, j.* FROM t p, j WHERE "
                + ConnectByColumn.Replace(m.Groups[3].Value, c => (c.Groups[1].Success ? "p." : "j.") + c.Groups[2].Value)
                + " ORDER BY 1 DESC) SELECT " + m.Groups[1].Value + " FROM t");
        }

        /// <summary>
        /// Oracle's DECODE(expr, search, result, ..., default).
        /// </summary>
        [SqliteFunction(Name = "DECODE", Arguments = -1, FuncType = FunctionType.Scalar)]
        private class Decode : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                for (int i = 1; i + 1 < args.Length; i += 2)
                {
                    if (Equals(args[0], args[i])) return args[i + 1];
                }
                return args.Length % 2 == 0 ? args[args.Length - 1] : null;
            }
        }
    }
}
