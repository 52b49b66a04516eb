namespace ElleVo.DataArchive.Migrations.Project
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class PipelayMod1 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(PipelayMod1));

        string IMigrationMetadata.Id
        {
            get { return "201504231853071_Pipelay-Mod1"; }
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
