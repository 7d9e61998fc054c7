// Stands in for the ObtaRa table library: the [Table(typeof(Row))] mark on a config asset's table
// field, naming the row type. Metadata only.
using System;

namespace ObtaRa
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class TableAttribute : Attribute
    {
        public Type RowType { get; private set; }

        public TableAttribute(Type rowType)
        {
            RowType = rowType;
        }
    }
}
