/*
 * Moves each data source's observation type from the DataSourceObservationTypes link table into
 * one ObservationTypeId column on DataSources; Down puts the link table back and removes the
 * column.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.Data.Entity.Migrations;
    
    public partial class SingleObservationType : DbMigration
    {
        public override void Up()
        {
            // Nullable so the column can be added to existing rows before they hold a value; a
            // data source with no link row stays null.
            AddColumn("dbo.DataSources", "ObservationTypeId", c => c.Int());
            // Must run before the link table is dropped, or the copied values would be lost.
            Sql("UPDATE DataSources SET ObservationTypeId = DSOT.ObservationTypeId " +
                "FROM DataSourceObservationTypes DSOT WHERE DSOT.DataSourceId = DataSources.ID");
            
            CreateIndex("dbo.DataSources", "ObservationTypeId");
            AddForeignKey("dbo.DataSources", "ObservationTypeId", "dbo.ObservationTypes", "Id");

            // Removed as foreign key, index, then table, the reverse of the order Down creates
            // them.
            DropForeignKey("dbo.DataSourceObservationTypes", "DataSourceId", "dbo.DataSources");
            DropIndex("dbo.DataSourceObservationTypes", new[] { "DataSourceId" });
            DropTable("dbo.DataSourceObservationTypes");
        }
        
        public override void Down()
        {
            CreateTable(
                "dbo.DataSourceObservationTypes",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        DataSourceId = c.Int(nullable: false),
                        ObservationTypeId = c.Int(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            // The foreign key and index are built on this column, so they are dropped before it.
            DropForeignKey("dbo.DataSources", "ObservationTypeId", "dbo.ObservationTypes");
            DropIndex("dbo.DataSources", new[] { "ObservationTypeId" });
            DropColumn("dbo.DataSources", "ObservationTypeId");
            CreateIndex("dbo.DataSourceObservationTypes", "DataSourceId");
            AddForeignKey("dbo.DataSourceObservationTypes", "DataSourceId", "dbo.DataSources", "Id", cascadeDelete: true);
        }
    }
}
