/*
 * Wraps one process-wide FreeSql connection to a SQLite file under the application's base
 * directory in static generic helpers for insert, update, delete, query, counting and table
 * lookup. Static field initializers run in textual order, so SqlFile is computed, and its folder
 * created, before fsql is built on it; SqlFile must stay above fsql. The connection turns on
 * automatic structure sync, so entity classes get their tables created or altered on first use.
 * The write helpers reduce FreeSql's affected-row count to a bool that is true when at least one
 * row changed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using FreeSql;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace torveNex.DB.SQLite
{
    /// <summary>
    /// 数据库操作类<br>
    /// </summary>
    public class FreeSqlContext
    {
        /// <summary>
        /// 数据库存放路径
        /// </summary>
        public static string SqlFile = EnsureFolder(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DB", "DB_torveNex.db"));

        /// <summary>
        /// 确保数据库文件夹存在
        /// </summary>
        private static string EnsureFolder(string file)
        {
            // Runs during static initialization, so the DB folder exists before SQLite opens the
            // file; CreateDirectory does nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            return file;
        }

        /// <summary>
        /// 创建数据库
        /// </summary>
        public static IFreeSql fsql = new FreeSqlBuilder()
                    .UseConnectionString(FreeSql.DataType.Sqlite, $@"Data Source={SqlFile};Pooling=true;Min Pool Size=1;Journal Mode=WAL;Synchronous=Normal;BusyTimeout=5000")
                    .UseAutoSyncStructure(true) //自动同步实体结构到数据库
                    .Build();
        /// <summary>
        /// 创建数据库文件夹
        /// </summary>
        public static void Load()
        {
            //数据被存放路径
            string sqlPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DB");
            //判断database文件是否存在，如果不存在，则创建文件夹
            if (!Directory.Exists(sqlPath))
            {
                Directory.CreateDirectory(sqlPath);
            }
        }
        /// <summary>
        /// 增加
        /// </summary>
        public static bool Insert<T>(T item) where T : class
        {
            // False means no row was written; exceptions from FreeSql, such as a duplicate primary
            // key, are not caught here and reach the caller.
            if (fsql.Insert<T>(item).ExecuteAffrows() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 批量添加
        /// </summary>
        public static bool Inserts<T>(List<T> items) where T : class
        {
            // True whenever the count is above zero, so the result cannot tell how many of the
            // list's rows were written.
            if (fsql.Insert<T>(items).ExecuteAffrows() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 修改
        /// </summary>
        public static bool Update<T>(T item) where T : class
        {
            // SetSource matches the row by the entity's primary key, so item must carry the key of
            // an existing row; no match gives false.
            if (fsql.Update<T>().SetSource(item).ExecuteAffrows() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 批量修改
        /// </summary>
        public static bool Updates<T>(List<T> items) where T : class
        {
            // As with Update, each item is matched by its primary key; true if any one row
            // changed.
            if (fsql.Update<T>().SetSource(items).ExecuteAffrows() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static bool Delete<T>(Expression<Func<T, bool>> Condition) where T : class
        {
            // Removes every row matching Condition; false means nothing matched.
            if (fsql.Delete<T>().Where(Condition).ExecuteAffrows() > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 查询
        /// </summary>
        public static List<T> Select<T>(Expression<Func<T, bool>> Condition = null) where T : class
        {
            List<T> result;

            // A null Condition returns the whole table.
            if (Condition != null)
            {
                result = fsql.Select<T>().Where(Condition).ToList();
            }
            else
            {
                result = fsql.Select<T>().ToList();
            }

            return result;
        }
        /// <summary>
        /// 异步条件查询
        /// </summary>
        public static Task<List<T>> TaskSelect<T>(Expression<Func<T, bool>> Condition = null) where T : class
        {
            Task<List<T>> result;

            // The task is returned without awaiting, so the caller sees any query error when it
            // awaits the result.
            if (Condition != null)
            {
                result = fsql.Select<T>().Where(Condition).ToListAsync();
            }
            else
            {
                result = fsql.Select<T>().ToListAsync();
            }

            return result;
        }
        /// <summary>
        /// 条件查询
        /// </summary>
        public static List<T> SelectWhereSql<T>(string sql)  where T : class
        {
            // Runs sql as given and maps the result columns onto T's properties by name, which
            // suits the summary types that have no table of their own.
            return fsql.Select<object>().WithSql(sql).ToList<T>();
        }
        /// <summary>
        /// 条件查询返回DataTable
        /// </summary>
        public static DataTable SelectWhereSqlToDataTable<T>(string sql,object parms) where T : class
        {
            // parms supplies values for named parameters in sql, e.g. an anonymous object whose
            // property names match them; the rows come back as an untyped DataTable.
            return fsql.Select<T>().WithSql(sql,parms).ToDataTable();
        }
        /// <summary>
        /// 获取行数
        /// </summary>
        public static long GetCount<T>(Expression<Func<T, bool>> Condition = null) where T : class
        {

            long Total = 0;
            // A null Condition counts every row in T's table.
            if (Condition != null)
            {
                Total = fsql.Select<T>().Where(Condition).Count();
            }
            else
            {
                Total = fsql.Select<T>().Count();
            }
            return Total;
        }
        /// <summary>
        /// 查询这个表是否存在这个库里面
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static bool GetTablesByDatabase(string tableName)
        {
            // Reads the database's table list on each call and compares names with ==, so the
            // match is case-sensitive.
            return fsql.DbFirst.GetTablesByDatabase().Exists(t => t.Name == tableName);
        }
    }
}
