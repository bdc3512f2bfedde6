// Stand-in EF6 provider for SQLite in place of SQL Server, which can't be had here: writes SQLite SQL for the
// command trees of the orders jobs and runs it through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;
using static System.Data.Entity.Core.Common.CommandTrees.DbExpressionKind;

namespace EJGrid.Data
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

        /// <summary>
        /// Returns a fixed token without opening the connection, where SQL Server's provider reads
        /// the token from the server version.
        /// </summary>
        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "2008";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return SqlProviderServices.Instance.GetProviderManifest("2008");
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            return CreateCommandDefinition(new SqlWriter().Write(commandTree));
        }
    }

    class SqlWriter
    {
        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, "=" }, { NotEquals, "<>" }, { LessThan, "<" },
            { LessThanOrEquals, "<=" }, { GreaterThan, ">" }, { GreaterThanOrEquals, ">=" },
            { And, "AND" }, { Or, "OR" }, { Plus, "+" }, { Minus, "-" },
            { Multiply, "*" }, { Divide, "/" }, { Modulo, "%" }
        };
        DbCommand command = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateCommand();
        bool bare;

        public DbCommand Write(DbCommandTree tree)
        {
            foreach (var parameter in tree.Parameters)
            {
                Parameter(parameter.Key, parameter.Value, null);
            }
            var query = tree as DbQueryCommandTree;
            var insert = tree as DbInsertCommandTree;
            var update = tree as DbUpdateCommandTree;
            bare = query == null;
            if (query != null)
            {
                command.CommandText = Sql(query.Query);
            }
            else if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>();
                command.CommandText = "INSERT INTO " + Sql(insert.Target.Expression) + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property))) + ") VALUES ("
                    + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")" + (insert.Returning == null ? "" : "; SELECT " + Columns(insert.Returning)
                    + " FROM " + Sql(insert.Target.Expression) + " WHERE rowid = last_insert_rowid()");
            }
            else if (update != null)
            {
                // A Returning tree on an update is not written here, unlike SqlProviderServices,
                // which selects the returned columns after the update.
                command.CommandText = "UPDATE " + Sql(update.Target.Expression) + " SET "
                    + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value))) + " WHERE " + Sql(update.Predicate);
            }
            else
            {
                var delete = (DbDeleteCommandTree)tree;
                command.CommandText = "DELETE FROM " + Sql(delete.Target.Expression) + " WHERE " + Sql(delete.Predicate);
            }
            return command;
        }

        string Parameter(string name, TypeUsage type, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            if ((type.EdmType as PrimitiveType)?.PrimitiveTypeKind == PrimitiveTypeKind.Decimal)
            {
                // Decimal parameters are bound as Double here, where SqlClient binds them as
                // decimal.
                parameter.DbType = DbType.Double;
            }
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return "@" + name;
        }

        string Sql(DbExpression e)
        {
            string op;
            if (Operators.TryGetValue(e.ExpressionKind, out op))
            {
                var operands = e is DbBinaryExpression binary ? new[] { binary.Left, binary.Right } : ((DbArithmeticExpression)e).Arguments;
                return "(" + string.Join(" " + op + " ", operands.Select(Sql)) + ")";
            }
            switch (e.ExpressionKind)
            {
                case Scan:
                    return "\"" + ((DbScanExpression)e).Target.Name + "\"";
                case Property:
                    var property = (DbPropertyExpression)e;
                    return (bare ? "" : Sql(property.Instance) + ".") + "\"" + property.Property.Name + "\"";
                case VariableReference:
                    return ((DbVariableReferenceExpression)e).VariableName;
                case ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case Constant:
                    return Parameter("c" + command.Parameters.Count, e.ResultType, ((DbConstantExpression)e).Value);
                case Null:
                    return "NULL";
                case Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Sql(like.Argument) + " LIKE " + Sql(like.Pattern) + " ESCAPE " + Sql(like.Escape) + ")";
                case Case:
                    var choice = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(choice.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(choice.Then[i]))) + " ELSE " + Sql(choice.Else) + " END)";
                case Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input);
                case Sort:
                    var sort = (DbSortExpression)e;
                    return "SELECT * FROM " + From(sort.Input) + OrderBy(sort.SortOrder);
                case Skip:
                    var skip = (DbSkipExpression)e;
                    return "SELECT * FROM " + From(skip.Input) + OrderBy(skip.SortOrder) + " LIMIT -1 OFFSET " + Sql(skip.Count);
                case Limit:
                    var limit = (DbLimitExpression)e;
                    return "SELECT * FROM (" + Sql(limit.Argument) + ") LIMIT " + Sql(limit.Limit);
                case GroupBy:
                    var group = (DbGroupByExpression)e;
                    // Only a keyless GroupBy whose aggregates all end in Count is written, each
                    // aggregate as COUNT of its argument; any other grouping falls through to the
                    // throw.
                    if (group.Keys.Count == 0 && group.Aggregates.All(a => ((DbFunctionAggregate)a).Function.Name.EndsWith("Count")))
                    {
                        return "SELECT " + Columns(group.Aggregates.Select(a => "COUNT(" + Sql(a.Arguments[0]) + ")"), ((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType)
                            + " FROM (" + Sql(group.Input.Expression) + ") AS " + group.Input.VariableName;
                    }
                    break;
            }
            // Any expression kind missing from this switch and from Operators throws
            // NotSupportedException, where the SQL Server provider translates the whole command
            // tree language.
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string From(DbExpressionBinding binding)
        {
            return "(" + Sql(binding.Expression) + ") AS " + binding.VariableName;
        }

        string OrderBy(IList<DbSortClause> keys)
        {
            return " ORDER BY " + string.Join(", ", keys.Select(k => Sql(k.Expression) + (k.Ascending ? "" : " DESC")));
        }

        string Columns(DbExpression projection)
        {
            return Columns(((DbNewInstanceExpression)projection).Arguments.Select(Sql), projection.ResultType.EdmType);
        }

        string Columns(IEnumerable<string> values, EdmType row)
        {
            return string.Join(", ", values.Select((v, i) => v + " AS \"" + ((RowType)row).Properties[i].Name + "\""));
        }
    }
}
