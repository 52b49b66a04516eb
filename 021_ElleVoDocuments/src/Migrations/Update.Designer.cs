namespace ElleVo.Documents.Migrations {
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class Update : DbMigration, IMigrationMetadata {
        
        private readonly ResourceManager Resources = new ResourceManager(typeof(Update));
        
        string IMigrationMetadata.Id {
            get { return "201607121408584_Update"; }
        }
        
        string IMigrationMetadata.Source {
            get { return null; }
        }
        
        string IMigrationMetadata.Target {
            get { return Resources.GetString("Target"); }
        }
    }
}
