/*
 * Reflection helpers that build arrays and generic List and Dictionary instances from runtime Type
 * values, returned through the non-generic Array, IList and IDictionary interfaces.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public static class ScriptUtil
{
    public static bool IsNull(object obj)
    {
        if (obj == null)
        {
            return true;
        }

        // An object whose ToString() returns exactly "null" also counts as null.
        return obj.ToString() == "null";
    }

    public static Array CreateArrayInstance(Type itemType, int itemCount)
    {
        return Array.CreateInstance(itemType, itemCount);
    }

    public static IList CreateListInstance(Type itemType)
    {
        return (IList)Activator.CreateInstance(MakeGenericListType(itemType));
    }

    public static IDictionary CreateDictionaryInstance(Type keyType, Type valueType)
    {
        return (IDictionary)Activator.CreateInstance(MakeGenericDictionaryType(keyType, valueType));
    }

    private static Type MakeGenericListType(Type itemType)
    {
        return typeof(List<>).MakeGenericType(new Type[] { itemType });
    }

    private static Type MakeGenericDictionaryType(Type keyType, Type valueType)
    {
        return typeof(Dictionary<,>).MakeGenericType(new Type[] { keyType, valueType });
    }
}
