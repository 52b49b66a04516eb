/*
 * Creates the dbo.Items table when the migration is applied and drops it when the migration is
 * rolled back, so Down exactly undoes Up.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddItemTable : DbMigration
    {
        public override void Up()
        {
            // The database assigns Id on insert. Uid, Type and IsDeleted must always have a value,
            // while NetworkId and DisplayName may be null.
            CreateTable(
                "dbo.Items",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Uid = c.Guid(nullable: false),
                        NetworkId = c.String(),
                        DisplayName = c.String(),
                        Type = c.Boolean(nullable: false),
                        IsDeleted = c.Boolean(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
        }
        
        public override void Down()
        {
            // Dropping the table also discards every row stored in it.
            DropTable("dbo.Items");
        }
    }
}
