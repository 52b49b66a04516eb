using System;
using System.Data.Entity;
using System.Reflection;
using System.Threading;

namespace ElleVo.DatabaseConnection.Models
{
    /// <summary>
    /// Creates a context of type T (which takes a name or connection string in its constructor)
    /// for a named database and checks it by running a query against it.
    /// </summary>
    public static partial class CreateDbContext<T> where T : DbContext
    {
        #region Public Methods

        /// <summary>
        /// testMethod is a query that touches the database, so that the connection is opened (and
        /// any initializer runs) here rather than at the caller's first query. On LocalDB a failure
        /// is handled by re-registering the database from its expected file and trying again.
        /// </summary>
        public static T Create(IConnectionProvider connectionProvider, string databaseName, Func<T, bool> testMethod)
        {
            if (connectionProvider == null)
            {
                throw new ArgumentNullException(nameof(connectionProvider));
            }

            try
            {
                return AttemptCreation(connectionProvider.GetConnectionString(databaseName), testMethod);
            }
            catch (Exception exc) when (connectionProvider.IsLocalDb)
            {
                System.Diagnostics.Trace.WriteLine(string.Format("Failed to open LocalDB database {0}, re-attaching it: {1}", databaseName, exc.GetBaseException().Message));
                return HandleLocalDbExceptions(connectionProvider, databaseName, testMethod);
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Tries up to MaxNumberOfTries times, DelayBetweenTriesMS apart; a context whose test
        /// fails is disposed, and the last failure is rethrown.
        /// </summary>
        private static T AttemptCreation(string connectionString, Func<T, bool> testMethod)
        {
            for (int attempt = 1; ; attempt++)
            {
                var context = NewContext(connectionString);
                try
                {
                    testMethod?.Invoke(context);
                    return context;
                }
                catch (Exception) when (attempt < MaxNumberOfTries)
                {
                    context.Dispose();
                    Thread.Sleep(DelayBetweenTriesMS);
                }
                catch
                {
                    context.Dispose();
                    throw;
                }
            }
        }

        private static T NewContext(string connectionString)
        {
            try
            {
                return (T)Activator.CreateInstance(typeof(T),
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    null, new object[] { connectionString }, null);
            }
            catch (TargetInvocationException exc) when (exc.InnerException != null)
            {
                // The context's own constructor failed: pass its exception on unwrapped.
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(exc.InnerException).Throw();
                throw;
            }
        }

        #endregion Private Methods
    }
}
