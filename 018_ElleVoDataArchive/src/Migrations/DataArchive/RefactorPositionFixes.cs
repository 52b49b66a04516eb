/*
 * Reworks dbo.PositionFixes to store a position fix itself rather than logging settings. Up adds
 * columns for position and attitude, raw data and row state, then drops the five logging columns.
 * Down adds those logging columns back and removes the new ones in the reverse order of Up. Data
 * held in dropped columns is not carried across in either direction, so a round trip loses it.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class RefactorPositionFixes : DbMigration
    {
        public override void Up()
        {
            // The position and attitude columns are nullable, so existing rows simply get no value
            // for them.
            AddColumn("dbo.PositionFixes", "Latitude", c => c.Double());
            AddColumn("dbo.PositionFixes", "Longitude", c => c.Double());
            AddColumn("dbo.PositionFixes", "Elevation", c => c.Double());
            AddColumn("dbo.PositionFixes", "Heading", c => c.Double());
            AddColumn("dbo.PositionFixes", "Pitch", c => c.Double());
            AddColumn("dbo.PositionFixes", "Roll", c => c.Double());
            AddColumn("dbo.PositionFixes", "Data", c => c.String());
            // Rejected may be null, but Archived and Deleted are required, so every existing row
            // must be given a value when these columns are added.
            AddColumn("dbo.PositionFixes", "Rejected", c => c.Boolean());
            AddColumn("dbo.PositionFixes", "Archived", c => c.Boolean(nullable: false));
            AddColumn("dbo.PositionFixes", "Deleted", c => c.Boolean(nullable: false));
            // The logging settings stored in these columns are lost once Up runs.
            DropColumn("dbo.PositionFixes", "LoggingInterval");
            DropColumn("dbo.PositionFixes", "NumberOfFixesToLog");
            DropColumn("dbo.PositionFixes", "TimespanToLog");
            DropColumn("dbo.PositionFixes", "LoggingMode");
            DropColumn("dbo.PositionFixes", "LoggingState");
        }
        
        public override void Down()
        {
            // The restored columns come back without their earlier contents, and the three integer
            // columns are required on every existing row.
            AddColumn("dbo.PositionFixes", "LoggingState", c => c.Int(nullable: false));
            AddColumn("dbo.PositionFixes", "LoggingMode", c => c.Int(nullable: false));
            AddColumn("dbo.PositionFixes", "TimespanToLog", c => c.String());
            AddColumn("dbo.PositionFixes", "NumberOfFixesToLog", c => c.Int(nullable: false));
            AddColumn("dbo.PositionFixes", "LoggingInterval", c => c.String());
            // Dropping these columns discards any fix data written after Up was applied.
            DropColumn("dbo.PositionFixes", "Deleted");
            DropColumn("dbo.PositionFixes", "Archived");
            DropColumn("dbo.PositionFixes", "Rejected");
            DropColumn("dbo.PositionFixes", "Data");
            DropColumn("dbo.PositionFixes", "Roll");
            DropColumn("dbo.PositionFixes", "Pitch");
            DropColumn("dbo.PositionFixes", "Heading");
            DropColumn("dbo.PositionFixes", "Elevation");
            DropColumn("dbo.PositionFixes", "Longitude");
            DropColumn("dbo.PositionFixes", "Latitude");
        }
    }
}
