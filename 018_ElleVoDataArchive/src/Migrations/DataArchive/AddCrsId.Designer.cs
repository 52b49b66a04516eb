namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class AddCrsId : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddCrsId));
        
        string IMigrationMetadata.Id
        {
            get { return "201501211635199_AddCrsId"; }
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
