// Stand-in EF6 provider for SQLite, in place of SQL Server, which can't be had here: writes SQLite SQL for the
// command trees that the orders jobs produce and runs it through Mono.Data.Sqlite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.SqlServer;
using System.Linq;

namespace EJGrid.Data
{
    public class SqliteProviderServices : DbProviderServices
    {
        public static readonly SqliteProviderServices Instance = new SqliteProviderServices();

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
            var command = DbProviderFactories.GetFactory("Mono.Data.Sqlite").CreateCommand();
            foreach (var parameter in commandTree.Parameters)
            {
                SqlWriter.Parameter(command, parameter.Key, parameter.Value, null);
            }
            command.CommandText = new SqlWriter { Command = command }.Write(commandTree);
            return CreateCommandDefinition(command);
        }
    }

    class SqlWriter
    {
        static readonly Dictionary<DbExpressionKind, string> Operators = new Dictionary<DbExpressionKind, string>
        {
            { DbExpressionKind.Equals, "=" }, { DbExpressionKind.NotEquals, "<>" },
            { DbExpressionKind.LessThan, "<" }, { DbExpressionKind.LessThanOrEquals, "<=" },
            { DbExpressionKind.GreaterThan, ">" }, { DbExpressionKind.GreaterThanOrEquals, ">=" },
            { DbExpressionKind.And, "AND" }, { DbExpressionKind.Or, "OR" },
            { DbExpressionKind.Plus, "+" }, { DbExpressionKind.Minus, "-" }, { DbExpressionKind.Multiply, "*" },
            { DbExpressionKind.Divide, "/" }, { DbExpressionKind.Modulo, "%" }
        };
        public DbCommand Command;
        bool bare;

        public static string Parameter(DbCommand command, string name, TypeUsage type, object value)
        {
            var parameter = command.CreateParameter();
            parameter.ParameterName = name;
            if ((type.EdmType as PrimitiveType)?.PrimitiveTypeKind == PrimitiveTypeKind.Decimal)
            {
                parameter.DbType = DbType.Double;
            }
            parameter.Value = value;
            command.Parameters.Add(parameter);
            return "@" + name;
        }

        public string Write(DbCommandTree tree)
        {
            var query = tree as DbQueryCommandTree;
            if (query != null)
            {
                return Sql(query.Query);
            }
            bare = true;
            var modification = (DbModificationCommandTree)tree;
            string table = Sql(modification.Target.Expression);
            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                var clauses = insert.SetClauses.Cast<DbSetClause>();
                return "INSERT INTO " + table + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property))) + ") VALUES (" + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")"
                    + (insert.Returning == null ? "" : "; SELECT " + Columns(insert.Returning) + " FROM " + table + " WHERE rowid = last_insert_rowid()");
            }
            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Sql(c.Property) + " = " + Sql(c.Value))) + " WHERE " + Sql(update.Predicate);
            }
            return "DELETE FROM " + table + " WHERE " + Sql(((DbDeleteCommandTree)tree).Predicate);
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
                case DbExpressionKind.Scan:
                    return "\"" + ((DbScanExpression)e).Target.Name + "\"";
                case DbExpressionKind.Property:
                    var property = (DbPropertyExpression)e;
                    return (bare ? "" : Sql(property.Instance) + ".") + "\"" + property.Property.Name + "\"";
                case DbExpressionKind.VariableReference:
                    return ((DbVariableReferenceExpression)e).VariableName;
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)e).ParameterName;
                case DbExpressionKind.Constant:
                    return Parameter(Command, "c" + Command.Parameters.Count, e.ResultType, ((DbConstantExpression)e).Value);
                case DbExpressionKind.Null:
                    return "NULL";
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)e).Argument) + ")";
                case DbExpressionKind.IsNull:
                    return "(" + Sql(((DbIsNullExpression)e).Argument) + " IS NULL)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)e;
                    return "(" + Sql(like.Argument) + " LIKE " + Sql(like.Pattern) + " ESCAPE " + Sql(like.Escape) + ")";
                case DbExpressionKind.Case:
                    var choice = (DbCaseExpression)e;
                    return "(CASE" + string.Concat(choice.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(choice.Then[i]))) + " ELSE " + Sql(choice.Else) + " END)";
                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)e;
                    return "SELECT * FROM " + From(filter.Input) + " WHERE " + Sql(filter.Predicate);
                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)e;
                    return "SELECT " + Columns(project.Projection) + " FROM " + From(project.Input);
                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)e;
                    return "SELECT * FROM " + From(sort.Input) + OrderBy(sort.SortOrder);
                case DbExpressionKind.Skip:
                    var skip = (DbSkipExpression)e;
                    return "SELECT * FROM " + From(skip.Input) + OrderBy(skip.SortOrder) + " LIMIT -1 OFFSET " + Sql(skip.Count);
                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)e;
                    return "SELECT * FROM " + Source(limit.Argument) + " LIMIT " + Sql(limit.Limit);
                case DbExpressionKind.GroupBy:
                    var group = (DbGroupByExpression)e;
                    var keys = group.Keys.Select(Sql).ToList();
                    var values = keys.Concat(group.Aggregates.Select(a => ((DbFunctionAggregate)a).Function.Name.EndsWith("Count") ? "COUNT(" + Sql(a.Arguments[0]) + ")" : throw new NotSupportedException(((DbFunctionAggregate)a).Function.Name)));
                    return "SELECT " + Columns(values, ((CollectionType)group.ResultType.EdmType).TypeUsage.EdmType) + " FROM " + Source(group.Input.Expression) + " AS " + group.Input.VariableName
                        + (keys.Any() ? " GROUP BY " + string.Join(", ", keys) : "");
            }
            throw new NotSupportedException(e.ExpressionKind.ToString());
        }

        string Source(DbExpression e)
        {
            return e is DbScanExpression ? Sql(e) : "(" + Sql(e) + ")";
        }

        string From(DbExpressionBinding binding)
        {
            return Source(binding.Expression) + " AS " + binding.VariableName;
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
