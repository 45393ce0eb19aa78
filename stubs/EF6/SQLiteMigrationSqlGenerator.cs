// Stand-in part of stubs/EF6: System.Data.SQLite.EF6 has no migration SQL generator. This one
// writes SQLite for the operations that the project's migrations produce: create and drop table,
// and the history row's insert and delete. A migration statement is text alone, so the history
// values, which EF itself supplies, are written as escaped literals.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;

namespace Stubs.EF6
{
    public class SQLiteMigrationSqlGenerator : MigrationSqlGenerator
    {
        private static readonly Dictionary<PrimitiveTypeKind, string> StoreTypes = new Dictionary<PrimitiveTypeKind, string>
        {
            { PrimitiveTypeKind.Guid, "uniqueidentifier" },
            { PrimitiveTypeKind.String, "nvarchar" },
            { PrimitiveTypeKind.DateTime, "datetime" },
            { PrimitiveTypeKind.Binary, "blob" },
            { PrimitiveTypeKind.Boolean, "bit" },
        };

        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            return migrationOperations.SelectMany(Sql).Select(sql => new MigrationStatement { Sql = sql }).ToList();
        }

        private static IEnumerable<string> Sql(MigrationOperation operation)
        {
            switch (operation)
            {
                case CreateTableOperation create:
                    // Columns are written from their kind, length and nullability alone. Any
                    // default value, identity or explicit store type is dropped in this stub,
                    // unlike EF's SQL Server generator. A kind outside the five in StoreTypes
                    // throws KeyNotFoundException.
                    IEnumerable<string> columns = create.Columns.Select(c =>
                        Name(c.Name) + " " + StoreTypes[c.Type] + (c.MaxLength.HasValue ? "(" + c.MaxLength + ")" : "") + (c.IsNullable == false ? " NOT NULL" : ""));
                    string key = create.PrimaryKey == null ? "" : ", PRIMARY KEY (" + string.Join(", ", create.PrimaryKey.Columns.Select(Name)) + ")";
                    return new[] { "CREATE TABLE " + Name(create.Name) + " (" + string.Join(", ", columns) + key + ")" };
                case DropTableOperation drop:
                    return new[] { "DROP TABLE " + Name(drop.Name) };
                case HistoryOperation history:
                    return history.CommandTrees.Select(Sql);
                default:
                    // Adding a column, an index or a foreign key throws NotSupportedException
                    // here, while EF's SQL Server generator writes SQL for each of them.
                    throw new NotSupportedException(operation.GetType().Name);
            }
        }

        private static string Sql(DbModificationCommandTree tree)
        {
            EntitySetBase table = ((DbScanExpression)tree.Target.Expression).Target;
            string name = Name(table.Table ?? table.Name);
            switch (tree)
            {
                case DbInsertCommandTree insert:
                    List<DbSetClause> clauses = insert.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + name + " (" + string.Join(", ", clauses.Select(c => Sql(c.Property))) + ") VALUES ("
                        + string.Join(", ", clauses.Select(c => Sql(c.Value))) + ")";
                case DbDeleteCommandTree delete:
                    return "DELETE FROM " + name + " WHERE " + Sql(delete.Predicate);
                default:
                    throw new NotSupportedException(tree.GetType().Name);
            }
        }

        private static string Sql(DbExpression expression)
        {
            switch (expression)
            {
                case DbAndExpression and:
                    return "(" + Sql(and.Left) + " AND " + Sql(and.Right) + ")";
                case DbComparisonExpression equal when equal.ExpressionKind == DbExpressionKind.Equals:
                    return Sql(equal.Left) + " = " + Sql(equal.Right);
                case DbPropertyExpression property:
                    return Name(property.Property.Name);
                case DbNullExpression _:
                    return "NULL";
                case DbConstantExpression constant when constant.Value is string text:
                    return "'" + text.Replace("'", "''") + "'";
                case DbConstantExpression constant when constant.Value is byte[] bytes:
                    return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
                case DbConstantExpression constant:
                    return Convert.ToString(constant.Value, CultureInfo.InvariantCulture);
                default:
                    throw new NotSupportedException(expression.ExpressionKind.ToString());
            }
        }

        /// <summary>SQLite has no schemas: "dbo.FE_Documenti" is the table [FE_Documenti].</summary>
        private static string Name(string name)
        {
            return "[" + name.Substring(name.LastIndexOf('.') + 1) + "]";
        }
    }
}
