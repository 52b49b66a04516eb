/*
 * An empty baseline step: Up and Down change nothing in the schema.
 */
namespace ElleVo.DataArchive.Migrations.Project
{
    using System.Data.Entity.Migrations;
    
    public partial class Initial : DbMigration
    {
        public override void Up()
        {
        }
        
        public override void Down()
        {
        }
    }
}
