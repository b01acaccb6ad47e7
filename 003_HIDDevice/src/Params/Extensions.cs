/*
 * Finds a type's public methods whose return type and parameter types equal the given types
 * exactly, so that methods can be selected by signature through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace HIDDevice.Params
{
    static public class Extensions
    {
        static public IEnumerable<MethodInfo> GetMethodsBySig
            (this Type type, Type returnType, params Type[] parameterTypes)
            => type.GetMethods()
                .Where(m =>
                {
                    if (m.ReturnType != returnType)
                        return false;
                    var parameters = m.GetParameters();
                    // A null or empty parameter list selects only parameterless methods. Types are
                    // compared by equality, so a derived or assignable type does not match.
                    if ((parameterTypes == null || parameterTypes.Length == 0))
                        return parameters.Length == 0;
                    if (parameters.Length != parameterTypes.Length)
                        return false;
                    for (int i = 0; i < parameterTypes.Length; i++)
                    {
                        if (parameters[i].ParameterType != parameterTypes[i])
                            return false;
                    }
                    return true;
                });
    }
}
