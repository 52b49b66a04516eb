/*
 * Defines a custom Entity Framework migration operation that carries an identity change for a
 * principal table column, along with the foreign-key columns that depend on that column.
 * ChangeIdentity builds the operation and registers it on the migration through
 * IDbMigration.AddOperation. It then returns a wrapper so callers can chain WithDependentColumn
 * calls, which add to the operation object that is already registered.
 */
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Data.Entity.Migrations.Model;

namespace ElleVo.DataArchive.Migrations
{
	public class ChangeIdentityOperation : MigrationOperation
	{
		/// <summary>
		/// Passes null to the base constructor, so no anonymous arguments travel with the
		/// operation.
		/// </summary>
		public ChangeIdentityOperation() : base(null)
		{
		}

		public IdentityChange Change { get; set; }

		public string PrincipalTable { get; set; }
		public string PrincipalColumn { get; set; }
		public List<DependentColumn> DependentColumns { get; set; }

		/// <summary>
		/// Reported as non-destructive, so Entity Framework does not flag this operation as a
		/// possible cause of data loss.
		/// </summary>
		public override bool IsDestructiveChange => false;
	}

	public class DependentColumn
	{
		public string DependentTable { get; set; }
		public string ForeignKeyColumn { get; set; }
	}

	public static class MigrationExtensions
	{
		public static IdentityChangeOperationWrapper ChangeIdentity(this DbMigration migration, IdentityChange change, string principalTable, string principalColumn)
		{
			var operation = new ChangeIdentityOperation
			{
				Change = change,
				PrincipalTable = principalTable,
				PrincipalColumn = principalColumn,
				DependentColumns = new List<DependentColumn>(),
			};

			((IDbMigration)migration).AddOperation(operation);

			return new IdentityChangeOperationWrapper(operation);
		}

		public class IdentityChangeOperationWrapper
		{
			private ChangeIdentityOperation _operation;

			public IdentityChangeOperationWrapper(ChangeIdentityOperation operation)
			{
				_operation = operation;
			}

			public IdentityChangeOperationWrapper WithDependentColumn(string table, string foreignKeyColumn)
			{
				_operation.DependentColumns.Add(new DependentColumn { DependentTable = table, ForeignKeyColumn = foreignKeyColumn });
				return this;
			}
		}
	}
}
