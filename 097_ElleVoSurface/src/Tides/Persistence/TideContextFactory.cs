/*
 * Exported factory that builds TideContext instances from a connection provider and project name
 * stored by Update. Update checks and replaces the pair, and Create builds a new context from
 * whatever pair is stored, so Update must run first or Create passes nulls on.
 */
namespace ElleVo.Surface.Tides.Persistence
{
    [System.ComponentModel.Composition.Export]
    public class TideContextFactory : System.Data.Entity.Infrastructure.IDbContextFactory<TideContext>
    {
        private ElleVo.DatabaseConnection.Models.IConnectionProvider connectionProvider;

        private string projectName;

        public void Update(ElleVo.DatabaseConnection.Models.IConnectionProvider connectionProvider, string projectName)
        {
            // Throws only when the provider is null.
            if (!(connectionProvider is not null))
            {
                throw new System.ArgumentNullException();
            }

            if (string.IsNullOrWhiteSpace(projectName))
            {
                throw new System.ArgumentException();
            }
            this.connectionProvider = connectionProvider;
            this.projectName = projectName;
        }

        public TideContext Create()
        {
            return TideContext.Create(connectionProvider, projectName);
        }
    }
}
