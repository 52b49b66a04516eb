namespace ElleVo.DataArchive.Migrations.Project
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed partial class OnDemandDatabases : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(OnDemandDatabases));
        
        string IMigrationMetadata.Id
        {
            get { return "201406031742240_OnDemandDatabases"; }
        }
        
        string IMigrationMetadata.Source
        {
            get { return null; }
        }
        
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
