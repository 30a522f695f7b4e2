using Microsoft.Win32;
using Microsoft.Web.Administration;
using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace PelvoNia.MICSR;

/// <summary>
/// Static helpers around IIS application pools; each call opens its own ServerManager, so nothing
/// is shared or cached between calls.
/// </summary>
public class ApplicationPoolManager
{
    /// <summary>
    /// stop the application pool 
    /// </summary>
    /// <param name="appPoolName">name of the Application Pool</param>
    public static void Stop(string appPoolName)
    {
        // A missing pool is ignored, and a pool that is not Started (stopping, starting, stopped)
        // is left as it is.
        using (ServerManager serverManager = new ServerManager())
        {
            ApplicationPool appPool = serverManager.ApplicationPools[appPoolName];
            if (appPool != null)
            {
                if (appPool.State == ObjectState.Started)
                {
                    // Stop the App Pool
                    appPool.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Restart the Application Pool for Existing One
    /// </summary>
    /// <param name="appPoolName">name of the Application Pool</param>
    public static void Restart(string appPoolName)
    {
        using (ServerManager serverManager = new ServerManager())
        {
            ApplicationPool appPool = serverManager.ApplicationPools[appPoolName];
            if (appPool != null)
            {
                // A pool in a transitional state such as Starting or Stopping matches neither
                // branch and is left untouched.
                if (appPool.State == ObjectState.Started)
                {
                    // Stop and start app pool
                    appPool.Stop();
                    // Start waits until the stop has finished, as a stopping pool cannot be started.
                    while (appPool.State != ObjectState.Stopped) Thread.Sleep(100);
                    appPool.Start();
                }
                else if (appPool.State == ObjectState.Stopped)
                {
                    // Just start
                    appPool.Start();
                }
            }
        }
    }

    /// <summary>
    /// Create a new Application Pool
    /// </summary>
    /// <param name="appPoolName">name of the Application Pool</param>
    /// <param name="isAspNetCore">is asp.net core</param>
    public static void CreateAppPool(string appPoolName, bool isAspNetCore)
    {
        using (ServerManager serverManager = new ServerManager())
        {
            // An existing pool of that name is left unchanged, even if its runtime settings
            // differ; the message below is logged either way.
            if (serverManager.ApplicationPools[appPoolName] == null)
            {
                var pool = serverManager.ApplicationPools.Add(appPoolName);

                if (isAspNetCore)
                {
                    // An empty runtime version means the pool loads no CLR, which ASP.NET Core
                    // hosting expects since it runs its own runtime.
                    pool.ManagedRuntimeVersion = ""; // No managed code
                    pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                }
                else
                {
                    pool.ManagedRuntimeVersion = "v4.0";
                    pool.ManagedPipelineMode = ManagedPipelineMode.Integrated;
                }

                serverManager.CommitChanges();
            }
        }

        // Logged even when the pool already existed and nothing was created.
        ProcessHandler.Process($"App Pool '{appPoolName}' created. ASP.NET Core: {isAspNetCore}");
    }

    /// <summary>
    /// delete the application pool
    /// </summary>
    /// <param name="appPoolName">name of the Application Pool</param>
    public static void DeleteAppPool(string appPoolName)
    {
        using (ServerManager serverManager = new ServerManager())
        {
            ApplicationPool pool = serverManager.ApplicationPools[appPoolName];
            if (pool != null)
            {
                serverManager.ApplicationPools.Remove(pool);
            }
            // Commits even when no pool was found, so deleting an unknown name completes and still
            // logs "removed".
            serverManager.CommitChanges();
        }

        ProcessHandler.Process("App Pool '" + appPoolName + "' removed.");
    }

    /// <summary>
    /// sets the iss permission for the folder
    /// </summary>
    /// <param name="folderPath">path of the folder</param>
    /// <param name="appPoolName">name of the Application Pool</param>
    public static void SetIISPermission(string folderPath, string appPoolName)
    {
        // Pool identities are the virtual accounts "IIS APPPOOL\<name>"; for pool "Shop" the
        // account is "IIS APPPOOL\Shop".
        string user = @"IIS APPPOOL\" + appPoolName;

        DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
        DirectorySecurity acl = dirInfo.GetAccessControl();

        // Modify, inherited by subfolders and files, lets the pool write under the folder without
        // full control. The rule is added next to existing ones, so repeated calls only add an
        // equal allow rule.
        FileSystemAccessRule accessRule = new FileSystemAccessRule(
            user,
            FileSystemRights.Modify,
            InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
            PropagationFlags.None,
            AccessControlType.Allow
        );

        acl.AddAccessRule(accessRule);
        dirInfo.SetAccessControl(acl);

        ProcessHandler.Process("Permissions set for " + user + " on " + folderPath);
    }

    /// <summary>
    /// Add the application to sql login
    /// </summary>
    /// <param name="database">database name</param>
    /// <param name="appPoolName">name of the Application Pool</param>
    /// <param name="sqlServer">sqlservername</param>
    public static void AddAplicationPoolToSqlLogin(string database, string appPoolName, string sqlServer = @".\SQLEXPRESS")
    {
        // Runs against master on the given instance with the caller's Windows credentials; the
        // caller needs rights to create logins and databases.
        string user = @"IIS APPPOOL\" + appPoolName;

        // Escaped forms for bracketed identifiers and string literals
        string userName = user.Replace("]", "]]");
        // Names go in two forms: "]" doubled for [bracketed] identifiers, "'" doubled for N'...'
        // literals; each value must use the form that matches its place in the SQL.
        string userText = user.Replace("'", "''");
        // A null database becomes empty text, which the server rejects when the database is
        // created.
        string databaseName = (database ?? string.Empty).Replace("]", "]]");
        string databaseText = (database ?? string.Empty).Replace("'", "''");

        var connectionString = new SqlConnectionStringBuilder
        {
            DataSource = sqlServer ?? string.Empty,
            InitialCatalog = "master",
            IntegratedSecurity = true
        };

        using (SqlConnection conn = new SqlConnection(connectionString.ConnectionString))
        {
            conn.Open();

            // --- Ensure Login Exists ---
            using (SqlCommand cmd = new SqlCommand($@"
IF NOT EXISTS (SELECT * FROM sys.server_principals WHERE name = N'{userText}')
BEGIN
    CREATE LOGIN [{userName}] FROM WINDOWS;
END
", conn))
            {
                cmd.ExecuteNonQuery();
                // Each step checks for existence first, so running this again for the same pool
                // and database changes nothing already there.
                ProcessHandler.Process("Login '" + user + "' ensured on server.");
            }


            // --- Ensure Database Exists ---
            // The files go to the instance's own default data folder, escaped for the literals.
            string dataPathText;
            using (SqlCommand cmd = new SqlCommand("SELECT CONVERT(nvarchar(4000), SERVERPROPERTY('InstanceDefaultDataPath'))", conn))
            {
                dataPathText = ((string)cmd.ExecuteScalar()).Replace("'", "''");
            }
            using (SqlCommand cmd = new SqlCommand($@"
IF NOT EXISTS (SELECT 1 FROM sys.databases WHERE name = N'{databaseText}')
BEGIN
    CREATE DATABASE [{databaseName}]
ON PRIMARY (
   NAME = [{databaseName}_Data],
   FILENAME = '{dataPathText}{databaseText}.mdf',
   SIZE = 50MB,
  FILEGROWTH = 10MB

)
LOG ON
(
 NAME = [{databaseName}_Log],
   FILENAME = '{dataPathText}{databaseText}.ldf',
   SIZE = 20MB,
  FILEGROWTH = 10MB

);
END
", conn))
            {
                // The data and log files are put in the instance's default data folder. The
                // message is logged even when the database already existed.
                cmd.ExecuteNonQuery();
                ProcessHandler.Process("Database  '" + database + "' created.");
            }


            // --- Ensure DB User Exists ---
            using (SqlCommand cmd = new SqlCommand($@"
USE [{databaseName}];
IF NOT EXISTS (SELECT * FROM sys.database_principals WHERE name = N'{userText}')
BEGIN
    CREATE USER [{userName}] FOR LOGIN [{userName}];
END
", conn))
            {
                cmd.ExecuteNonQuery();
                ProcessHandler.Process($"Database user '{user}' ensured in '{database}'.");
            }
      
            // --- Add user to roles ---
            using (SqlCommand cmd = new SqlCommand($@"
USE [{databaseName}];
ALTER ROLE db_datareader ADD MEMBER [{userName}];
ALTER ROLE db_datawriter ADD MEMBER [{userName}];
", conn))
            {
                cmd.ExecuteNonQuery();
                ProcessHandler.Process("Permissions granted to '" + user + "'.");
            }

            ProcessHandler.Process("Application has successfully added to Sql Login!");
        }
    }
}
