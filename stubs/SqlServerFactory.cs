// Stand-in for SQL Server, which cannot run here: a provider factory that hands every command to
// SQLite (Mono.Data.Sqlite) and rewrites the T-SQL the project writes (select top N, dbo.) when filling.
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class SqlServerFactory : DbProviderFactory
    {
        public static readonly SqlServerFactory Instance = new SqlServerFactory();

        public override DbConnection CreateConnection()
        {
            return new SqliteConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqliteCommand();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new TsqlDataAdapter();
        }
    }

    class TsqlDataAdapter : DbDataAdapter
    {
        protected override int Fill(DataSet dataSet, int startRecord, int maxRecords, string srcTable, IDbCommand command, CommandBehavior behavior)
        {
            // Only adapter fills are rewritten; commands run directly reach SQLite as written.
            string sql = Regex.Replace(command.CommandText, @"\bdbo\.", "", RegexOptions.IgnoreCase);
            command.CommandText = Regex.Replace(sql, @"^\s*select\s+top\s+(\d+)\s+(.*)$", "select $2 limit $1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            return base.Fill(dataSet, startRecord, maxRecords, srcTable, command, behavior);
        }
    }
}
