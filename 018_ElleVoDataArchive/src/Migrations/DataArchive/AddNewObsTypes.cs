/*
 * Creates three observation tables, dbo.BooleanObs, dbo.RelativePositionObs and dbo.TorqueObs,
 * each with an identity primary key and the same trailing ObservationTypeId, EpochTime and
 * IsDeleted columns; Down drops them in reverse order of creation.
 */
namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class AddNewObsTypes : DbMigration
    {
        public override void Up()
        {
            // The status value and the IsDeleted flag are both nullable, so a row may hold NULL
            // for either one.
            CreateTable(
                "dbo.BooleanObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        StatusCode = c.Boolean(),
                        ObservationTypeId = c.Int(nullable: false),
                        EpochTime = c.DateTime(nullable: false, precision: 7),
                        IsDeleted = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Position, velocity and acceleration are stored per axis as nine required doubles; no
            // foreign key or index is declared on ObservationTypeId here.
            CreateTable(
                "dbo.RelativePositionObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        XData = c.Double(nullable: false),
                        YData = c.Double(nullable: false),
                        ZData = c.Double(nullable: false),
                        XVelocity = c.Double(nullable: false),
                        YVelocity = c.Double(nullable: false),
                        ZVelocity = c.Double(nullable: false),
                        XAccelleration = c.Double(nullable: false),
                        YAccelleration = c.Double(nullable: false),
                        ZAccelleration = c.Double(nullable: false),
                        ObservationTypeId = c.Int(nullable: false),
                        EpochTime = c.DateTime(nullable: false, precision: 7),
                        IsDeleted = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
            // Torque and Heading are required doubles, and EpochTime uses a precision of 7, as in
            // the other two tables.
            CreateTable(
                "dbo.TorqueObs",
                c => new
                    {
                        Id = c.Int(nullable: false, identity: true),
                        Torque = c.Double(nullable: false),
                        Heading = c.Double(nullable: false),
                        ObservationTypeId = c.Int(nullable: false),
                        EpochTime = c.DateTime(nullable: false, precision: 7),
                        IsDeleted = c.Boolean(),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            // No constraints link these tables, so this drop order only mirrors Up and does not
            // depend on keys.
            DropTable("dbo.TorqueObs");
            DropTable("dbo.RelativePositionObs");
            DropTable("dbo.BooleanObs");
        }
    }
}
