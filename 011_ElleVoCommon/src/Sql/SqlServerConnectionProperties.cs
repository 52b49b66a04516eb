/*
 * Holds the server name, authentication mode and credentials for a SQL Server connection, saves
 * and loads them as XML, and turns them into connection strings through SqlHelpers.
 * IntegratedSecurity is derived from Authentication, so Windows authentication selects integrated
 * security and the stored user name and password are then left out of both connection string
 * forms. Changed is raised only when a caller invokes NotifyChanged; setting a property does not
 * raise it.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Sql
{
    public class SqlServerConnectionProperties: IXSerializable, IHaveConnectionInfo
    {
        public static SqlServerConnectionProperties DefaultLocalDb
        {
            // Each read builds a new instance, so a caller can change the result without affecting
            // later reads.
            get { return new SqlServerConnectionProperties{ServerName = @"(localdb)\v11.0", Authentication = SqlServerAuthentication.Windows }; }

        }

        public SqlServerConnectionProperties()
        {
            ServerName = string.Empty;
            Authentication = SqlServerAuthentication.Windows;
        }

        public XElement ToXElement(XName name)
        {
            var x = new XElement(name,
                new XElement("ServerName", ServerName),
                new XElement("Authentication", Authentication));
            x.AddStringElement("UserName", UserName);
            x.AddStringElement("Password", Password);

            return x;
        }

        public void FromXElement(XElement element)
        {
            if(element==null)
                return;

            // Missing elements fall back to empty strings, except Authentication, which passes its
            // current value as the fallback argument.
            ServerName = (string) element.Element("ServerName") ?? string.Empty;
            Authentication = element.GetElementValue("Authentication", Authentication);
            UserName = (string) element.Element("UserName")??string.Empty;
            Password = (string) element.Element("Password")??string.Empty;
        }

        public string ServerName { get; set; }
        public SqlServerAuthentication Authentication { get; set; }

        public bool IsLocalDb
        {
            get
            {
                // The match is case-insensitive and anywhere in the name, so "(localdb)\v11.0" and
                // "(LocalDB)\MSSQLLocalDB" both count; SqlHelpers uses the same test to decide
                // whether an .mdf file may be attached.
                return !string.IsNullOrEmpty(ServerName) && ServerName.ToLowerInvariant().Contains("localdb");
            }
        }
        public bool IntegratedSecurity { get { return Authentication == SqlServerAuthentication.Windows; } }
        public string UserName { get; set; }
        public string Password { get; set; }

        /// <summary>
        /// Gets the connection string form of the connection properties. 
        /// If intital catalog = null then connections must specify catalog name via connection string.
        /// </summary>
        /// <param name="initialCatalog">The initial catalog.</param>
        /// <param name="storageDirectory"></param>
        /// <returns></returns>
        public string GetConnectionString(string initialCatalog = null, string storageDirectory = null)
        {
            // A null initialCatalog becomes an empty Initial Catalog, and storageDirectory only
            // takes effect for LocalDB servers when a catalog name is also given.
            return SqlHelpers.GetConnectionString(ServerName, initialCatalog, IntegratedSecurity, UserName, Password,
                                                  storageDirectory);
        }

        public event EventHandler Changed;
        public void NotifyChanged()
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot cause a null invocation.
            var handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }
        
        public string GetEfCoreConnectionString(string databaseName, bool multipleActiveResultSets=false, string storageDirectory = null)
        {
            return SqlHelpers.GetEfCoreConnectionString(ServerName, databaseName, IntegratedSecurity, UserName, Password,multipleActiveResultSets,
                storageDirectory);
        }
    }
}
