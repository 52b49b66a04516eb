using ElleVo.Common.Sql;
using ElleVo.DatabaseConnection.Models;
using System;
using System.ComponentModel.Composition;
using System.Data.Entity.Infrastructure;

namespace ElleVo.Surface.SqlSurface.DatabaseContext
{
    /// <summary>
    /// The default implementation of DtmContext.
    /// Registered with MEF as the default implementaion.
    /// </summary>
    [Export]   
    internal class DtmContextFactory : IDbContextFactory<DtmContext>
    {
        /// <summary>
        /// Set the construction parameters.
        /// Main thread only.
        /// </summary>
        /// <param name="connectionProvider">The connection provider.</param>
        /// <param name="projectName">The project name to use in the database table name.</param>
        public void Update(IConnectionProvider connectionProvider, string projectName)
        {
            // Both arguments are checked before either field is set, so a failed call leaves the
            // previous connection and project name in place.
            if (connectionProvider == null)
                throw new ArgumentNullException();

            if (string.IsNullOrWhiteSpace(projectName))
                throw new ArgumentException();

            // These values are read by every later Create call; Create before the first Update
            // passes nulls on to DtmContext.Create.
            this.connectionProvider = connectionProvider;
            this.projectName = projectName;
        }

        /// <summary>
        /// Create the Dtm context.
        /// </summary>
        /// <returns>The context.</returns>
        public DtmContext Create()
        {
            // Each call builds a new context, so callers own it and should dispose it when done.
            return DtmContext.Create(connectionProvider, projectName);
        }

        // References to the constructed parameter values.
        private IConnectionProvider connectionProvider;
        private string              projectName;
    }
}
