/*
 * Maps objects of one type to another by copying public instance properties whose names match,
 * ignoring case. Both Convert overloads read the two property lists once and pass them, with each
 * source object, to Get, which builds a new target and sets its properties. No exception from a
 * failed assignment escapes: it is logged and that property keeps its default.
 */
using LSALogger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace LSABusiness
{
    public static class ReflectionModel
    {
        public static List<T2> Convert<T1, T2>(IEnumerable<T1> data) where T2 : new()
        {
            List<T2> list = new List<T2>();

            // Null or empty input gives an empty list, never null.
            if (data == null || data.Count() == 0)
            {
                return list;
            }

            Type t1Type = typeof(T1);
            Type t2Type = typeof(T2);

            //获取源类型的所有属性
            PropertyInfo[] t1PropertyInfos = t1Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            //目标类型的所有属性
            PropertyInfo[] t2PropertyInfos = t2Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);


            foreach (var item in data)
            {
                // 遍历一个列表
                list.Add(Get<T1, T2>(t1PropertyInfos, t2PropertyInfos, item));
            }

            return list;

        }

        
        public static T2 Convert<T1, T2>(T1 data) where T2 : new()
        {
            T2 result = new T2();

            // A null source gives a new default T2, not null.
            if (data == null)
            {
                return result;
            }

            Type t1Type = typeof(T1);
            Type t2Type = typeof(T2);

            //获取源类型的所有属性
            PropertyInfo[] t1PropertyInfos = t1Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);
            //目标类型的所有属性
            PropertyInfo[] t2PropertyInfos = t2Type.GetProperties(BindingFlags.Instance | BindingFlags.Public);

            return Get<T1, T2>(t1PropertyInfos, t2PropertyInfos, data);

        }

        /// <summary>
        /// For each writable target property, the first source property with the same name under
        /// current-culture case-insensitive comparison supplies the value, so a source ModelName
        /// fills a target named modelName.
        /// </summary>
        private static T2 Get<T1, T2>(PropertyInfo[] t1PropertyInfos, PropertyInfo[] t2PropertyInfos, T1 item) where T2 : new()
        { 
            T2 result = new T2();

            // 源类型属性的临时变量
            PropertyInfo sourceProperty=null;

            // 一个转换的核心功能，用反射向属性赋值
            foreach (var targetProperty in t2PropertyInfos)
            {
                //判断属性是否可写：set属性
                if (targetProperty.CanWrite)
                {
                    // 从t1PropertyInfos通过属性的名称获取到源类型的属性信息
                    sourceProperty = t1PropertyInfos.FirstOrDefault(n => n.Name.Equals(targetProperty.Name, StringComparison.CurrentCultureIgnoreCase));

                    if (sourceProperty != null)
                    {

                        // 获取“源对象item”对应属性的值
                        var val = sourceProperty.GetValue(item, null); 

                        // Null values are skipped, so the target keeps whatever T2's constructor
                        // left there.
                        if (val != null)
                        {
                            try
                            {
                                // A value whose type the target property cannot take throws here;
                                // the error is logged and the loop continues with the next
                                // property.
                                targetProperty.SetValue(result, val, null);
                            }
                            catch (Exception ex)
                            {
                                LogHelper.Instance.Error("LSABusiness::Get(PropertyInfo[], PropertyInfo[], T1): SetValue Exception",ex);
                            }
                        } 
                    }
                }
            }

            return result;
        }
    }
}
