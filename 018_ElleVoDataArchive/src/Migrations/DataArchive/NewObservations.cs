/*
 * Defines an Entity Framework 6 code-based migration that adds five observation tables. Up creates
 * them and Down drops them. Each table has an identity Id as primary key, three nullable vector
 * components with matching nullable sigmas, a required OriginalFileLineId, a datetime2 timestamp
 * and a nullable IsActive flag. The other partial part of the class pairs this migration with its
 * Id and target model snapshot through resources.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class NewObservations : DbMigration
    {
        /// <summary>
        /// The five CreateTable calls do not depend on each other. No foreign keys or indexes are
        /// declared, so SolFileId is a plain required int that the database does not check against
        /// any other table.
        /// </summary>
        public override void Up()
        {
            // X, Y, Z and the sigmas allow NULL, so a row can be stored with some components
            // missing. The datetime2 store type with precision 7 keeps DateTime's full 100 ns tick
            // resolution and its range from year 1. Both are lost with SQL Server's older datetime
            // type.
            CreateTable(
                "dbo.AngularAccelerationObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SolFileId = c.Int(nullable: false),
                        X = c.Double(),
                        Y = c.Double(),
                        Z = c.Double(),
                        SigmaX = c.Double(),
                        SigmaY = c.Double(),
                        SigmaZ = c.Double(),
                        OriginalFileLineId = c.Int(nullable: false),
                        LogDateTimeUTC = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Same column layout as AngularAccelerationObs, in a separate table.
            CreateTable(
                "dbo.AngularVelocityObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SolFileId = c.Int(nullable: false),
                        X = c.Double(),
                        Y = c.Double(),
                        Z = c.Double(),
                        SigmaX = c.Double(),
                        SigmaY = c.Double(),
                        SigmaZ = c.Double(),
                        OriginalFileLineId = c.Int(nullable: false),
                        LogDateTimeUTC = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Unlike the other four tables, LeverArmObs has no SolFileId, and its X, Y and Z are
            // NOT NULL. Inserting a row with any component missing fails.
            CreateTable(
                "dbo.LeverArmObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        X = c.Double(nullable: false),
                        Y = c.Double(nullable: false),
                        Z = c.Double(nullable: false),
                        SigmaX = c.Double(),
                        SigmaY = c.Double(),
                        SigmaZ = c.Double(),
                        OriginalFileLineId = c.Int(nullable: false),
                        LogDateTimeUTC = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Same column layout as AngularAccelerationObs.
            CreateTable(
                "dbo.LinearAccelerationObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SolFileId = c.Int(nullable: false),
                        X = c.Double(),
                        Y = c.Double(),
                        Z = c.Double(),
                        SigmaX = c.Double(),
                        SigmaY = c.Double(),
                        SigmaZ = c.Double(),
                        OriginalFileLineId = c.Int(nullable: false),
                        LogDateTimeUTC = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Same column layout as AngularAccelerationObs.
            CreateTable(
                "dbo.LinearVelocityObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        SolFileId = c.Int(nullable: false),
                        X = c.Double(),
                        Y = c.Double(),
                        Z = c.Double(),
                        SigmaX = c.Double(),
                        SigmaY = c.Double(),
                        SigmaZ = c.Double(),
                        OriginalFileLineId = c.Int(nullable: false),
                        LogDateTimeUTC = c.DateTime(nullable: false, precision: 7, storeType: "datetime2"),
                        IsActive = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        /// <summary>
        /// Drops the tables in the reverse order of creation. No constraints link them, so the
        /// order is not required. Rolling back deletes every row stored in these tables.
        /// </summary>
        public override void Down()
        {
            DropTable("dbo.LinearVelocityObs");
            DropTable("dbo.LinearAccelerationObs");
            DropTable("dbo.LeverArmObs");
            DropTable("dbo.AngularVelocityObs");
            DropTable("dbo.AngularAccelerationObs");
        }
    }
}
