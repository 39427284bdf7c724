// Stand-in for the EntityFramework6.Npgsql package: the Entity Framework 6 provider for PostgreSQL
// over Npgsql. No EF6 provider for a database server is served here, so this small one covers what
// LSADataAccess reaches: the provider manifest of the store types in its schema and the SQL for
// the query, insert, update and delete command trees that DataAccessorHelper's calls produce.
namespace Npgsql
{
    using System.Data.Common;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Common.CommandTrees;

    /// <summary>
    /// EF6 provider services for the invariant name "Npgsql"; registered in the entityFramework
    /// config section (type "Npgsql.NpgsqlServices, EntityFramework6.Npgsql").
    /// </summary>
    public sealed class NpgsqlServices : DbProviderServices
    {
        private static readonly NpgsqlServices instance = new NpgsqlServices();

        /// <summary>
        /// The single instance that Entity Framework looks up on the registered type.
        /// </summary>
        public static NpgsqlServices Instance
        {
            get { return instance; }
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = NpgsqlSqlGenerator.Generate(commandTree, command);

            // Query parameters (key lookups) get their values from Entity Framework at run time.
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new NpgsqlParameter(parameter.Key, NpgsqlProviderManifest.GetDbType(parameter.Value)));
            }

            return CreateCommandDefinition(command);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return NpgsqlProviderManifest.Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }
    }
}
