// Part of the stand-in for the EntityFramework6.Npgsql package (see NpgsqlServices.cs): the store
// types of PostgreSQL that LSA's schema uses and their mapping to and from EDM primitive types.
namespace Npgsql
{
    using System;
    using System.Data;
    using System.Data.Entity.Core.Common;
    using System.Data.Entity.Core.Metadata.Edm;
    using System.Xml;

    /// <summary>
    /// Only the six kinds named in GetStoreTypeName are mapped, and any other kind throws; string
    /// store types are always unbounded Unicode here, with any maximum length dropped. The package
    /// maps many more types and keeps length facets.
    /// </summary>
    internal sealed class NpgsqlProviderManifest : DbXmlEnabledProviderManifest
    {
        public const string Token = "15";

        public NpgsqlProviderManifest()
            : base(XmlReader.Create(typeof(NpgsqlProviderManifest).Assembly.GetManifestResourceStream("NpgsqlProviderManifest.xml")))
        {
        }

        /// <summary>
        /// The PostgreSQL type name for an EDM primitive type, as written in casts.
        /// </summary>
        public static string GetStoreTypeName(PrimitiveTypeKind kind)
        {
            switch (kind)
            {
                case PrimitiveTypeKind.Int32: return "integer";
                case PrimitiveTypeKind.Int64: return "bigint";
                case PrimitiveTypeKind.Boolean: return "boolean";
                case PrimitiveTypeKind.Guid: return "uuid";
                case PrimitiveTypeKind.DateTime: return "timestamp";
                case PrimitiveTypeKind.String: return "text";
                default: throw new NotSupportedException("No PostgreSQL store type for " + kind + ".");
            }
        }

        public static DbType GetDbType(TypeUsage type)
        {
            switch (((PrimitiveType)type.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Guid: return DbType.Guid;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.String: return DbType.String;
                default: throw new NotSupportedException("No parameter type for " + type.EdmType.Name + ".");
            }
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var kind = ((PrimitiveType)storeType.EdmType).PrimitiveTypeKind;
            var edmType = PrimitiveType.GetEdmPrimitiveType(kind);
            if (kind == PrimitiveTypeKind.String)
            {
                return TypeUsage.CreateStringTypeUsage(edmType, true, false);
            }

            return TypeUsage.CreateDefaultTypeUsage(edmType);
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var kind = ((PrimitiveType)edmType.EdmType).PrimitiveTypeKind;
            var storeType = StoreTypeNameToStorePrimitiveType[GetStoreTypeName(kind)];
            if (kind == PrimitiveTypeKind.String)
            {
                return TypeUsage.CreateStringTypeUsage(storeType, true, false);
            }

            return TypeUsage.CreateDefaultTypeUsage(storeType);
        }

        /// <summary>
        /// Always throws in this stub; the package returns the store schema definition and mapping
        /// for those information types.
        /// </summary>
        protected override XmlReader GetDbInformation(string informationType)
        {
            throw new NotSupportedException("The provider stand-in has no " + informationType + ".");
        }
    }
}
