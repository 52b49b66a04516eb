namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30225")]
    public sealed partial class PositionFixes2 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PositionFixes2));
        
        string IMigrationMetadata.Id
        {
            get { return "201406202122142_PositionFixes2"; }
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
