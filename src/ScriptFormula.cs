/*
 * Wraps a static method found by reflection so it can be called with a loose argument list and its
 * result converted to a requested type. The constructor records whether the method takes a single
 * params array; Invoke then either passes the arguments through or wraps them into that one array,
 * and Invoke<T> converts the returned object with ToRawValue.
 */
using System;
using System.Reflection;

public class ScriptFormula
{
    private MethodInfo Method;
    private bool IsVarArgs;

    public ScriptFormula(MethodInfo method)
    {
        this.Method = method;
        ParameterInfo[] ps = method.GetParameters();
        // Varargs only when the method has exactly one parameter and that parameter carries
        // ParamArrayAttribute.
        if (ps.Length == 1 && CheckVarArgs(ps[0]))
        {
            IsVarArgs = true;
        }
        else
        {
            IsVarArgs = false;
        }
    }

    public T Invoke<T>(params object[] paras)
    {
        return (T)ToRawValue<T>(Invoke(paras));
    }

    public object Invoke(params object[] paras)
    {
        object ret;
        if (this.IsVarArgs)
        {
            // The whole argument array becomes the single params argument; the null target means
            // only static methods can be invoked.
            ret = Method.Invoke(null, new object[] { paras });
        }
        else
        {
            ret = Method.Invoke(null, paras);
        }

        return ret;
    }

    private static bool CheckVarArgs(ParameterInfo param)
    {
        return param.GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;
    }

    public static object ToRawValue<T>(object ret)
    {
        // Object returns the value unchanged, a type whose full name is "Float" is cast, listed
        // primitives and string go through Convert, and any other type is returned as is for the
        // caller's cast.
        switch (typeof(T).FullName)
        {
            case "System.Object":
                break;
            case "Float":
                return (Float)ret;
            default:
                if (typeof(T) == typeof(bool))
                    return Convert.ToBoolean(ret);
                if (typeof(T) == typeof(char))
                    return Convert.ToChar(ret);
                if (typeof(T) == typeof(byte))
                    return Convert.ToByte(ret);
                if (typeof(T) == typeof(sbyte))
                    return Convert.ToSByte(ret);
                if (typeof(T) == typeof(Int16))
                    return Convert.ToInt16(ret);
                if (typeof(T) == typeof(UInt16))
                    return Convert.ToUInt16(ret);
                if (typeof(T) == typeof(Int32))
                    return Convert.ToInt32(ret);
                if (typeof(T) == typeof(UInt32))
                    return Convert.ToUInt32(ret);
                if (typeof(T) == typeof(Int64))
                    return Convert.ToInt64(ret);
                if (typeof(T) == typeof(UInt64))
                    return Convert.ToUInt64(ret);
                if (typeof(T) == typeof(Single))
                    return Convert.ToSingle(ret);
                if (typeof(T) == typeof(Double))
                    return Convert.ToDouble(ret);
                if (typeof(T) == typeof(decimal))
                    return Convert.ToDecimal(ret);
                if (typeof(T) == typeof(String))
                    return Convert.ToString(ret);
                break;
        }
        return ret;
    }
}
