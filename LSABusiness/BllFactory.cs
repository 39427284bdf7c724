/*
 * Creates business objects by reflection over the assembly that contains BllFactory. For an
 * interface type argument it returns a new instance of the first type there that reports an
 * interface of the same simple name. For a concrete class it creates that class directly. Both
 * paths need a public parameterless constructor and throw InvalidOperationException otherwise.
 */
using System;
using System.Reflection;
namespace LSABusiness
{
    public static class BllFactory
    {
        public static T CreateInstance<T>()
        {
            var ass = typeof(BllFactory).Assembly;

            var tType = typeof(T);
            if (tType.IsInterface)
            {
                // Types are checked in GetTypes order and the first match decides: if it lacks a
                // parameterless constructor the call throws rather than trying later implementers.
                foreach (var impType in ass.GetTypes())
                {
                    //判断是否派生
                    if (impType.GetInterface(tType.Name) != null)
                    {
                        //验证构造函数是否符合要求
                        if (impType.GetConstructor(Type.EmptyTypes) != null)
                        {
                            return (T)Activator.CreateInstance(impType);
                        }
                        else
                        {
                            throw new InvalidOperationException(string.Format("The class implement the interface '{0}' must have a default constructor", typeof(T).Name));
                        }
                    }
                }
                throw new InvalidOperationException(string.Format("The interface '{0}' have not implementation class", tType.Name));
            }
            else if (tType.IsClass && !tType.IsAbstract)
            {
                // The class is looked up by full name in this assembly only.
                var clsType = ass.GetType(tType.FullName);
                if (clsType.GetConstructor(Type.EmptyTypes) != null)
                {
                    return Activator.CreateInstance<T>();
                }
                else
                {
                    throw new InvalidOperationException(string.Format("The class implement the interface '{0}' must have a default constructor", tType.Name));
                }
            }
            else
            {
                throw new InvalidOperationException(string.Format("The '{0}' must is a interface or class", tType.Name));
            }

        }
    }
}
