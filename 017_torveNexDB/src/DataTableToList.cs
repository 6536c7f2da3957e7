/*
 * Turns the rows of a DataTable into a list of T by copying each column into the property of the
 * same name. A new T is built for every row, so T needs a parameterless constructor. An empty
 * table gives an empty list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Data;

namespace torveNex.DB
{
    public static class DataTableToList
    {
        public static List<T> DataTableToDataList<T>(this DataTable dt)
        {
            var list = new List<T>();
            var plist = new List<PropertyInfo>(typeof(T).GetProperties());
            foreach (DataRow item in dt.Rows)
            {
                //创建泛型对象
                T _t = Activator.CreateInstance<T>();
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    // The name match is exact and case-sensitive; a column without a matching
                    // property is skipped.
                    PropertyInfo info = plist.Find(p => p.Name == dt.Columns[i].ColumnName);
                    if (info == null)
                        continue;
                    try
                    {
                        // A DBNull cell leaves the property at the default that the new object
                        // has.
                        if (!Convert.IsDBNull(item[i]))
                        {
                            object v = null;
                            // A nullable property is converted to its underlying type, so an int?
                            // property receives an int.
                            if (info.PropertyType.ToString().Contains("System.Nullable"))
                            {
                                v = Convert.ChangeType(item[i], Nullable.GetUnderlyingType(info.PropertyType));
                            }
                            else
                            {
                                // An enum property is built from the cell's raw value; any other
                                // type goes through Convert.ChangeType.
                                v = info.PropertyType.IsEnum ? Enum.ToObject(info.PropertyType, item[i]) : Convert.ChangeType(item[i], info.PropertyType);
                            }
                            info.SetValue(_t, v, null);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Rethrows the failure with the property name added to the message, which
                        // stops the whole conversion.
                        throw new Exception("字段[" + info.Name + "]转换出错," + ex.Message);
                    }
                }
                list.Add(_t);
            }
            return list;
        }
    }
}
