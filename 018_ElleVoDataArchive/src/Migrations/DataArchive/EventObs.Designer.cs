namespace ElleVo.DataArchive.Migrations.DataArchive
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.4.4")]
    public sealed partial class EventObs : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(EventObs));
        
        string IMigrationMetadata.Id
        {
            get { return "202409231232241_EventObs"; }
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
