namespace LSADataAccess
{
    #region using
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Linq;
    using System.Linq.Expressions;
    using System;
    using System.Reflection;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core;
    #endregion

    /// <summary>
    /// DataAccessorHelper class provides the entity operation function.
    /// All operatio of DbContext are wrapped in DataAccessorHelper.
    /// DataAccessorHelper can be extended to especial condition.
    /// </summary>
    public class DataAccessorHelper
    {
        #region Declaration
        /// <summary>
        /// Prefix for every log line, so each message names this class before the failing method.
        /// </summary>
        private static readonly string className = typeof(DataAccessorHelper).FullName;
        #endregion
        #region Entity Query Function

        /// <summary>
        /// Select singel record by linq.
        /// </summary>
        /// <typeparam name="T">Entity datatype</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <returns>Matched entity list. Exception return null.</returns>
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1)
        /// or
        /// Select role = dataHelper.Select(u=>u.ID==1).First()
        /// </example>
        public T SelectSingle<T>(Func<T, Boolean> selector = null) where T : class
        {
            // Stays null when nothing matches or the query throws, so callers cannot tell a miss
            // from a failure.
            T result = null;
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // The selector is a Func, not an Expression, so filtering runs in memory after
                    // rows are read, not in SQL.
                    if (selector == null)
                        result = db.Set<T>().FirstOrDefault();
                    else
                        result = db.Set<T>().FirstOrDefault(selector);
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Select singel record by linq with include child table.
        /// </summary>
        /// <typeparam name="T">Entity datatype</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <param name="includePath">Child table name.</param>
        /// <returns>Matched entity list. Exception return null.</returns>
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2")
        /// or
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2").First()
        /// </example> 
        public T SelectSingle<T>(Func<T, Boolean> selector, string includePath) where T : class
        {
            // Null on no match or on exception; the error is only logged.
            T result = null;
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // Include is applied before Where because Where on a Func turns the query into
                    // in-memory enumeration, where Include no longer exists.
                    result = db.CreateObjectSet<T>().Include(includePath).Where(selector ?? (t => true)).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Select singel record by linq with include child table.
        /// </summary>
        /// <typeparam name="T">Entity datatype</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <param name="includePaths">Child tables array</param>
        /// <returns>Matched entity list. Exception return null.</returns>
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2")
        /// or
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2").First()
        /// </example> 
        public T SelectSingle<T>(Func<T, Boolean> selector, string[] includePaths) where T : class
        {
            T result = null;
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // An always-true Entity SQL predicate turns the set into an ObjectQuery, so
                    // Include can be chained in the loop below.
                    var query = db.CreateObjectSet<T>().Where("1==1");

                    // A null or empty array loads no child tables; the query still runs.
                    if (includePaths != null && includePaths.Count() > 0)
                    {
                        foreach (var item in includePaths)
                        {
                            query = query.Include(item);
                        }
                    }

                    // The selector runs in memory, so every row with its included children is read
                    // before the first match is taken; a null selector takes the first row.
                    result = query.FirstOrDefault(selector ?? (t => true));
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Select all records from db.
        /// </summary>
        /// <typeparam name="T">Entity data type</typeparam>
        /// <returns>All records in data base.</returns>
        public IEnumerable<T> Select<T>() where T : class
        {
            // Returns null on exception, and an empty list when the table is empty.
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // ToList must run inside the using block; a lazy query would run against a
                    // disposed context.
                    return db.CreateObjectSet<T>().ToList();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
                return null;
            }
        }

        /// <summary>
        /// Select matching records by linq
        /// </summary>
        /// <typeparam name="T">Entity data type</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <returns>Matching record list</returns>
        /// <remarks>
        /// Exception return null
        /// </remarks>        
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1)
        /// or
        /// Select role = dataHelper.First(u=>u.ID==1)
        /// </example> 
        public IEnumerable<T> Select<T>(Func<T, Boolean> selector) where T : class
        {
            // A null selector returns every record.
            IEnumerable<T> result = null;
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // Materialized before the context is disposed, so callers get a detached list.
                    result = db.Set<T>().Where(selector ?? (t => true)).ToList();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Select matching records by linq with include child table.
        /// </summary>
        /// <typeparam name="T">Entity data type</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <param name="include">Child table.</param>
        /// <returns>Matching record list. Exception return null.</returns>
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1, "MemberRoleMaping")
        /// or
        /// Select role = dataHelper.Select(u=>u.ID==1, "MemberRoleMaping").First()
        /// </example> 
        public IEnumerable<T> Select<T>(Func<T, Boolean> selector, string include) where T : class
        {
            IEnumerable<T> result = null;
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // Include must come before Where; after the Func filter the query is plain
                    // in-memory LINQ.
                    result = db.CreateObjectSet<T>().Include(include).Where(selector ?? (t => true)).ToList();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Select matching records by linq with include child tables.
        /// </summary>
        /// <typeparam name="T">Entity data type</typeparam>
        /// <param name="selector">Linq where condition, null for no condition.</param>
        /// <param name="includes">Child tables array.</param>
        /// <returns>Matching record list. </returns>
        /// <remarks>
        /// Exception return null.
        /// </remarks>
        /// <example>
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2")
        /// or
        /// Select role = dataHelper.Select(u=>u.ID==1, "childTable1.childTableName2").First()
        /// </example> 
        public IEnumerable<T> Select<T>(Func<T, Boolean> selector, string[] includes) where T : class
        {
            IEnumerable<T> result = null;
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // The always-true Entity SQL predicate yields an ObjectQuery that Include can
                    // be chained onto.
                    var query = db.CreateObjectSet<T>().Where("1==1");

                    if (includes != null && includes.Count() > 0)
                    {
                        foreach (var item in includes)
                        {
                            query = query.Include(item);
                        }
                    }

                    result = query.Where(selector ?? (t => true)).ToList();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }
        #endregion

        #region Entity Insert Function
        /// <summary>
        /// Insert entity to database
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">Entity data</param>
        /// <returns>Return the number of record be inserted. -1 for exception</returns>
        public int Insert<T>(T entity) where T : class
        {
            // Returns the count from SaveChanges, which includes related rows added with the
            // entity, so it can exceed one.
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    // The entity must not already be attached to another live context, or
                    // AddObject throws and -1 is returned.
                    db.CreateObjectSet<T>().AddObject(entity);

                    return db.SaveChanges(SaveOptions.AcceptAllChangesAfterSave);
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }

        /// <summary>
        /// Batch insert entities to database
        /// </summary>
        /// <typeparam name="T">entity type</typeparam>
        /// <param name="entities">Entity array</param>
        /// <returns>Return the number of record be inserted. -1 for exception</returns>
        public int Insert<T>(IEnumerable<T> entities) where T : class
        {
            try
            {
                // A null sequence throws inside the try and returns -1; an empty one saves nothing
                // and returns 0.
                using (var db = new DataAccessorEntities())
                {
                    db.Set<T>().AddRange(entities);
                    return db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }
        #endregion

        #region Entity Update Function
        /// <summary>
        /// Update entity to database
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">Entity data</param>
        /// <returns>Return the number of record be updated</returns>
        public int Update<T>(T entity) where T : class
        {
            try
            {
                using (var db = new DataAccessorObjectEntities())
                {
                    var set = db.CreateObjectSet<T>();

                    // Attach tracks the entity as unchanged; the next line marks every property
                    // modified so all columns are written.
                    set.Attach(entity);

                    // Without this change of state SaveChanges would find nothing to update and
                    // return 0.
                    db.ObjectStateManager.ChangeObjectState(entity, EntityState.Modified);

                    return db.SaveChanges(SaveOptions.AcceptAllChangesAfterSave);
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
                return -1;
            }
        }

        /// <summary>
        /// Batch update entities
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entities">Entity data list</param>
        /// <returns>Return the number of records be updated. -1 for exception</returns>
        public int Update<T>(IEnumerable<T> entities) where T : class
        {
            try
            {
                // Every entity is marked modified, so all columns of each row are written, not
                // only changed ones.
                using (var db = new DataAccessorEntities())
                {
                    foreach (var entity in entities)
                        db.Entry(entity).State = EntityState.Modified;

                    return db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }
        #endregion

        #region Entity Delete Function
        /// <summary>
        /// Delete specific entity
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">Entity data</param>
        /// <returns>Return the number of record be deleted. -1 for exception</returns>
        public int Delete<T>(T entity) where T : class
        {
            try
            {
                // Only the key needs to match a stored row; a missing row makes SaveChanges throw
                // and -1 is returned.
                using (var db = new DataAccessorEntities())
                {
                    db.Entry(entity).State = EntityState.Deleted;
                    return db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }

        /// <summary>
        /// Batch delete specific entities
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entities">Entity list</param>
        /// <returns>Return the number of record be deleted. -1 for exception</returns>
        public int Delete<T>(IEnumerable<T> entities) where T : class
        {
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // Each entity is attached first, since RemoveRange needs tracked entities.
                    var set = db.Set<T>();
                    // The sequence is enumerated twice, here and in RemoveRange, so it should be a
                    // stable collection.
                    foreach (var entity in entities)
                    {
                        set.Attach(entity);
                    }
                    set.RemoveRange(entities);

                    return db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }

        /// <summary>
        /// Batch Delete
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="selector">The matching condition</param>
        /// <returns>Return the number of record be deleted. -1 for exception</returns>
        public int Delete<T>(Func<T, Boolean> selector) where T : class
        {
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // The Func filter reads the whole table into memory before deleting the
                    // matches.
                    var entityList = db.Set<T>().Where(selector);
                    // Rows read through this context are already tracked, so Attach here adds
                    // nothing.
                    foreach (var entity in entityList)
                    {
                        db.Set<T>().Attach(entity);
                    }
                    // RemoveRange enumerates the query a second time, so the table is read again.
                    db.Set<T>().RemoveRange(entityList);
                    return db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }
        #endregion

        #region Helper Function
        /// <summary>
        /// Exist or not.
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="selector">matching condition</param>
        /// <returns>0: Non-exist; 
        ///          1: Exist; 
        ///         -1: Exception
        /// </returns>
        public int IsExists<T>(Func<T, Boolean> selector) where T : class
        {
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // Count over the in-memory filter loads every row rather than asking the
                    // database for a count.
                    return db.Set<T>().Where(selector).Count() > 0 ? 1 : 0;
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);

                return -1;
            }
        }

        /// <summary>
        /// Exist or not.
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="entity">specific data</param>
        /// <returns>0: Non-exist; 
        ///          1: Exist; 
        ///         -1: Exception
        /// </returns>
        public int IsExists<T>(T entity) where T : class
        {
            try
            {
                // Looks the row up by primary key only; other property values are ignored.
                using (var db = new DataAccessorObjectEntities())
                {
                    object val;

                    var keys = new List<KeyValuePair<string, object>>();

                    var set = db.CreateObjectSet<T>().EntitySet;

                    // Each key property is read by reflection; the property must exist on the
                    // entity type with the key member's name.
                    foreach (var member in set.ElementType.KeyMembers)
                    {
                        var prop = entity.GetType().GetProperty(member.Name);
                        var value = prop.GetValue(entity, null);
                        keys.Add(new KeyValuePair<string, object>(member.Name, value));
                    }

                    // The key names the entity set as container name plus set name, matching
                    // DefaultContainerName set in the context.
                    var entirykey = new EntityKey(set.EntityContainer.Name + "." + set.Name, keys);

                    // TryGetObjectByKey checks tracked objects first, then queries the store when
                    // needed.
                    if (db.TryGetObjectByKey(entirykey, out val))
                    {
                        return val == null ? 0 : 1;
                    }

                    return 0;
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            // Reached only after an exception has been logged.
            return -1;
        }

        /// <summary>
        /// Gets max value
        /// </summary>
        /// <typeparam name="T">Entity type</typeparam>
        /// <param name="selector">matching condition</param>
        /// <param name="maxfunc">the function to gets max value</param>
        public object Max<T>(Func<T, Boolean> selector, Func<T, object> maxfunc) where T : class
        {
            // Null on exception; Max over an empty match also throws, so an empty match gives null
            // too.
            object result = null;
            try
            {
                using (var db = new DataAccessorEntities())
                {
                    // Max with a Func to object compares the values as IComparable in memory;
                    // mixed types throw.
                    result = db.Set<T>().Where(selector).Max(maxfunc);
                }
            }
            catch (Exception ex)
            {
                PrintExceptionLog(ex);
            }

            return result;
        }

        /// <summary>
        /// Log exception to file.
        /// </summary>
        /// <param name="ex">Exception</param>
        private void PrintExceptionLog(Exception ex)
        {
            // Frame 1 is the helper method that caught the exception, so the log names that method
            // rather than this one.
            var st = new System.Diagnostics.StackTrace();
            var sf = st.GetFrame(1);
            var methodInfo = sf.GetMethod();
            // The method appears through its ToString form, showing its signature after the class
            // name.
            LSALogger.LogHelper.Instance.Error(String.Format("{0}::{1} - Exception:", className, methodInfo), ex);
        }
        #endregion
    }
}
