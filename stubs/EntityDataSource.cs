// Stand-in for System.Web.Entity's EntityDataSource, which Mono lacks: EntitySetName is the table, Where the
// page's Entity SQL filter; it selects, inserts and updates, converting values to the columns' types as EF does.
using System.Collections;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace System.Web.UI.WebControls
{
    public class EntityDataSource : DataSourceControl
    {
        public string ConnectionString { get; set; }
        public string EntitySetName { get; set; }
        public string Where { get; set; }

        protected override DataSourceView GetView(string viewName)
        {
            return new EntityDataSourceView(this);
        }
    }

    class EntityDataSourceView : DataSourceView
    {
        EntityDataSource owner;

        public EntityDataSourceView(EntityDataSource owner) : base(owner, "")
        {
            this.owner = owner;
        }

        // A command on an open connection to the connection string named in ConnectionString ("name=...").
        DbCommand Command(string sql)
        {
            // This stub reads "name=..." as a plain provider connection string. EntityDataSource
            // expects an Entity Framework connection string that carries model metadata.
            ConnectionStringSettings settings = ConfigurationManager.ConnectionStrings[owner.ConnectionString.Substring("name=".Length)];
            DbConnection connection = DbProviderFactories.GetFactory(settings.ProviderName).CreateConnection();
            connection.ConnectionString = settings.ConnectionString;
            connection.Open();
            DbCommand command = connection.CreateCommand();
            command.CommandText = sql;
            return command;
        }

        DataTable Fill(string where)
        {
            DataTable table = new DataTable();
            DbCommand command = Command("select * from " + owner.EntitySetName + " where " + where);
            using (command.Connection)
            {
                table.Load(command.ExecuteReader());
            }
            return table;
        }

        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            // No Entity SQL is evaluated here: the stub only drops "it." and the datetime literal
            // prefix and pastes the rest into a SQL where clause.
            string where = Regex.Replace(owner.Where ?? "", @"\bit\.|\bdatetime(?=')", "");
            return Fill(where.Length == 0 ? "1 = 1" : where).DefaultView;
        }

        // Runs an insert or update with a parameter for each value, named by its column and converted to its type.
        int Execute(string sql, params IDictionary[] values)
        {
            DataRow row = Fill("0").NewRow();
            DbCommand command = Command(sql);
            using (command.Connection)
            {
                foreach (IDictionary dictionary in values)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        row[(string)entry.Key] = entry.Value;
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = "@" + entry.Key;
                        parameter.Value = row[(string)entry.Key];
                        command.Parameters.Add(parameter);
                    }
                }
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Inserts and updates run a hand-built SQL statement directly on the connection, where
        /// EntityDataSource goes through an Entity Framework object context.
        /// </summary>
        protected override int ExecuteInsert(IDictionary values)
        {
            string[] names = new string[values.Count];
            values.Keys.CopyTo(names, 0);
            return Execute("insert into " + owner.EntitySetName + " (" + string.Join(", ", names) + ") values (@" + string.Join(", @", names) + ")", values);
        }

        protected override int ExecuteUpdate(IDictionary keys, IDictionary values, IDictionary oldValues)
        {
            string sql = "";
            foreach (string name in values.Keys)
            {
                sql += ", " + name + " = @" + name;
            }
            foreach (string name in keys.Keys)
            {
                sql += " where " + name + " = @" + name;
            }
            return Execute("update " + owner.EntitySetName + " set " + sql.Substring(2), keys, values);
        }
    }
}
