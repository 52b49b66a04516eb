namespace ElleVo.DataArchive.Migrations.Project
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class Pipelays : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(Pipelays));

        string IMigrationMetadata.Id
        {
            get { return "201503252256232_Pipelays"; }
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
