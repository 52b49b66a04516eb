namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class PositionFixWindows : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PositionFixWindows));
        
        string IMigrationMetadata.Id
        {
            get { return "201408111950013_PositionFixWindows"; }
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
