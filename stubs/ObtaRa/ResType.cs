// Stands in for the PelvoNia resource library: the [ResType(typeof(X))] mark on a ResPath field,
// naming the asset type the path points at (metadata only), and ResPath itself, a path inside
// Resources with no extension. ResPath is declared here, in PelvoNia only, so files importing both
// ObtaRa and PelvoNia see one ResPath.
using System;

namespace PelvoNia
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class ResTypeAttribute : Attribute
    {
        public Type AssetType { get; private set; }

        public ResTypeAttribute(Type assetType)
        {
            AssetType = assetType;
        }
    }

    [Serializable]
    public class ResPath
    {
        public string rpath;
    }
}
