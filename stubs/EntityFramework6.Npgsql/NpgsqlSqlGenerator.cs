// Part of the stand-in for the EntityFramework6.Npgsql package (see NpgsqlServices.cs): turns the
// command trees that DataAccessorHelper's calls produce into PostgreSQL SQL. Queries: scans,
// filters, projections, sorts, limits, and the inner and left outer joins and UNION ALL that
// Include builds; writes: insert, update and delete. Identifiers are always quoted, so they keep
// their case; every constant becomes a parameter.
namespace Npgsql
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Common.CommandTrees;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Linq;

    internal sealed class NpgsqlSqlGenerator
    {
        /// <summary>
        /// One SELECT statement under construction. Symbol is how its rows are referred to: a
        /// table alias, or for joins a dictionary from each input's variable name to its symbol.
        /// </summary>
        private sealed class Query
        {
            public string Select, From, Where, OrderBy, Limit;
            public object Symbol;

            public bool IsBare
            {
                get { return Select == null && Where == null && OrderBy == null && Limit == null; }
            }
        }

        private readonly NpgsqlCommand command;
        private readonly Dictionary<string, object> variables = new Dictionary<string, object>();
        private int aliasCount;

        private NpgsqlSqlGenerator(NpgsqlCommand command)
        {
            this.command = command;
        }

        public static string Generate(DbCommandTree tree, NpgsqlCommand command)
        {
            var generator = new NpgsqlSqlGenerator(command);
            if (tree is DbQueryCommandTree)
            {
                return generator.ToSql(generator.Relation(((DbQueryCommandTree)tree).Query));
            }

            var modification = tree as DbModificationCommandTree;
            if (modification == null)
            {
                throw new NotSupportedException("The provider stand-in does not run " + tree.CommandTreeKind + " command trees.");
            }

            // The target's columns are written qualified by the table name.
            var table = Table(((DbScanExpression)modification.Target.Expression).Target);
            generator.variables[modification.Target.VariableName] = table;

            var insert = tree as DbInsertCommandTree;
            if (insert != null)
            {
                // Generated keys come back through RETURNING.
                return "INSERT INTO " + table + " (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name)))
                    + ") VALUES (" + string.Join(", ", insert.SetClauses.Cast<DbSetClause>().Select(c => generator.Scalar(c.Value))) + ")"
                    + (insert.Returning == null ? string.Empty : " RETURNING " + generator.Projection(insert.Returning));
            }

            var update = tree as DbUpdateCommandTree;
            if (update != null)
            {
                return "UPDATE " + table + " SET " + string.Join(", ", update.SetClauses.Cast<DbSetClause>().Select(c => Quote(((DbPropertyExpression)c.Property).Property.Name) + " = " + generator.Scalar(c.Value)))
                    + " WHERE " + generator.Scalar(update.Predicate);
            }

            var delete = (DbDeleteCommandTree)tree;
            return "DELETE FROM " + table + " WHERE " + generator.Scalar(delete.Predicate);
        }

        private string ToSql(Query query)
        {
            if (query.Select == null && !(query.Symbol is string))
            {
                throw new NotSupportedException("The provider stand-in cannot select the whole of a join.");
            }

            return "SELECT " + (query.Select ?? "*") + " FROM " + query.From
                + (query.Where == null ? string.Empty : " WHERE " + query.Where)
                + (query.OrderBy == null ? string.Empty : " ORDER BY " + query.OrderBy)
                + (query.Limit == null ? string.Empty : " LIMIT " + query.Limit);
        }

        private Query Wrap(Query query)
        {
            var alias = NewAlias();
            return new Query { From = "(" + ToSql(query) + ") AS " + alias, Symbol = alias };
        }

        private string NewAlias()
        {
            return "t" + aliasCount++;
        }

        /// <summary>
        /// The query of a binding's input, wrapped first when it already has a clause that the
        /// caller's clause may not be added to; the binding's variable then names its rows.
        /// </summary>
        private Query Input(DbExpressionBinding binding, Func<Query, bool> mustWrap)
        {
            var query = Relation(binding.Expression);
            if (mustWrap(query))
            {
                query = Wrap(query);
            }

            variables[binding.VariableName] = query.Symbol;
            return query;
        }

        /// <summary>
        /// A FROM item for one input of a join; joins nest in parentheses, anything with clauses
        /// of its own becomes a subquery.
        /// </summary>
        private string JoinInput(DbExpressionBinding binding, Dictionary<string, object> symbol)
        {
            var query = Relation(binding.Expression);
            string from;
            if (query.IsBare)
            {
                from = query.Symbol is string ? query.From : "(" + query.From + ")";
            }
            else
            {
                query = Wrap(query);
                from = query.From;
            }

            variables[binding.VariableName] = query.Symbol;
            symbol[binding.VariableName] = query.Symbol;
            return from;
        }

        private Query Relation(DbExpression expression)
        {
            Query query;
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var alias = NewAlias();
                    return new Query { From = Table(((DbScanExpression)expression).Target) + " AS " + alias, Symbol = alias };

                case DbExpressionKind.Filter:
                    var filter = (DbFilterExpression)expression;
                    query = Input(filter.Input, q => q.Select != null || q.OrderBy != null || q.Limit != null);
                    var predicate = Scalar(filter.Predicate);
                    query.Where = query.Where == null ? predicate : "(" + query.Where + ") AND " + predicate;
                    return query;

                case DbExpressionKind.Project:
                    var project = (DbProjectExpression)expression;
                    query = Input(project.Input, q => q.Select != null);
                    query.Select = Projection(project.Projection);
                    return query;

                case DbExpressionKind.Sort:
                    var sort = (DbSortExpression)expression;
                    query = Input(sort.Input, q => q.Select != null || q.Limit != null);
                    query.OrderBy = OrderBy(sort.SortOrder);
                    return query;

                case DbExpressionKind.Limit:
                    var limit = (DbLimitExpression)expression;
                    query = Relation(limit.Argument);
                    query.Limit = Scalar(limit.Limit);
                    return query;

                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    var join = (DbJoinExpression)expression;
                    var joinSymbol = new Dictionary<string, object>();
                    var keyword = expression.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ";
                    var left = JoinInput(join.Left, joinSymbol);
                    var right = JoinInput(join.Right, joinSymbol);
                    return new Query { From = left + keyword + right + " ON " + Scalar(join.JoinCondition), Symbol = joinSymbol };

                case DbExpressionKind.UnionAll:
                    var union = (DbBinaryExpression)expression;
                    var unionAlias = NewAlias();
                    return new Query { From = "(" + ToSql(Relation(union.Left)) + " UNION ALL " + ToSql(Relation(union.Right)) + ") AS " + unionAlias, Symbol = unionAlias };

                default:
                    // Relations other than scan, filter, project, sort, limit, inner and left
                    // outer join and UNION ALL throw here. The package also translates the others,
                    // such as Skip, Distinct, GroupBy, cross joins, Except and Intersect.
                    throw new NotSupportedException("The provider stand-in does not run " + expression.ExpressionKind + " expressions.");
            }
        }

        private string OrderBy(IEnumerable<DbSortClause> keys)
        {
            return string.Join(", ", keys.Select(k => Scalar(k.Expression) + (k.Ascending ? " ASC" : " DESC")));
        }

        /// <summary>
        /// A select list: one column per property of the projected row, named as the property.
        /// </summary>
        private string Projection(DbExpression projection)
        {
            var row = (DbNewInstanceExpression)projection;
            var properties = ((RowType)row.ResultType.EdmType).Properties;
            return string.Join(", ", row.Arguments.Select((argument, index) => Scalar(argument) + " AS " + Quote(properties[index].Name)));
        }

        /// <summary>
        /// What a variable or a property of a row refers to: a symbol for rows, SQL for columns.
        /// </summary>
        private object Reference(DbExpression expression)
        {
            if (expression.ExpressionKind == DbExpressionKind.VariableReference)
            {
                return variables[((DbVariableReferenceExpression)expression).VariableName];
            }

            var property = (DbPropertyExpression)expression;
            var instance = Reference(property.Instance);
            var joined = instance as Dictionary<string, object>;
            return joined != null ? joined[property.Property.Name] : (string)instance + "." + Quote(property.Property.Name);
        }

        private string Scalar(DbExpression expression)
        {
            switch (expression.ExpressionKind)
            {
                case DbExpressionKind.Property:
                case DbExpressionKind.VariableReference:
                    return (string)Reference(expression);

                case DbExpressionKind.Constant:
                    var parameter = command.CreateParameter();
                    parameter.ParameterName = "p" + command.Parameters.Count;
                    parameter.Value = ((DbConstantExpression)expression).Value;
                    command.Parameters.Add(parameter);
                    return "@" + parameter.ParameterName;

                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expression).ParameterName;

                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + StoreType(expression.ResultType) + ")";

                case DbExpressionKind.IsNull:
                    return "(" + Scalar(((DbIsNullExpression)expression).Argument) + " IS NULL)";

                case DbExpressionKind.And:
                case DbExpressionKind.Equals:
                    var binary = (DbBinaryExpression)expression;
                    return "(" + Scalar(binary.Left) + (expression.ExpressionKind == DbExpressionKind.And ? " AND " : " = ") + Scalar(binary.Right) + ")";

                case DbExpressionKind.Case:
                    var caseExpression = (DbCaseExpression)expression;
                    return "CASE" + string.Concat(caseExpression.When.Select((when, index) => " WHEN " + Scalar(when) + " THEN " + Scalar(caseExpression.Then[index])))
                        + " ELSE " + Scalar(caseExpression.Else) + " END";

                default:
                    // Scalars other than those above throw here, so a condition that uses a
                    // comparison other than equality, Or, Not, Like, arithmetic or a function call
                    // fails. The package translates all of these.
                    throw new NotSupportedException("The provider stand-in does not run " + expression.ExpressionKind + " expressions.");
            }
        }

        private static string StoreType(TypeUsage type)
        {
            return NpgsqlProviderManifest.GetStoreTypeName(((PrimitiveType)type.EdmType).PrimitiveTypeKind);
        }

        /// <summary>
        /// The quoted table of an entity set of the storage model, named as the table.
        /// </summary>
        private static string Table(EntitySetBase set)
        {
            return Quote(set.Name);
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
