// Stand-in for FreeSql's mapping attributes (FreeSql.DataAnnotations): only the settings torveNex.DB uses.
using System;

namespace FreeSql.DataAnnotations
{
    /// <summary>DisableSyncStructure: no table is created for the class (a query result shape).</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public bool DisableSyncStructure { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ColumnAttribute : Attribute
    {
        public bool IsIdentity { get; set; }
        public bool IsPrimary { get; set; }
        public bool IsNullable { get; set; } = true;
        public bool IsIgnore { get; set; }
    }
}
