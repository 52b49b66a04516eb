namespace ElleVo.DataArchive.Migrations.Project
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.1-30610")]
    public sealed partial class AddStation : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(AddStation));

        string IMigrationMetadata.Id
        {
            get { return "201507072132154_AddStation"; }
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
