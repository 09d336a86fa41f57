/*
 * Turns object graphs into plain data made of primitives, strings, ArrayLists and Hashtables, and
 * rebuilds objects of a requested type from that data, using reflection over public fields. A
 * SerialisableComponent subclass is written as its whole game object plus sibling components.
 * Other components and ScriptableObjects are written as a name registered with the
 * SerialisationManager, and remaining classes and structs as a table of their fields. Deserialise
 * mirrors these cases: it recreates a serialisable component's game object inactive under the
 * given parent and resolves references by name through the same manager. Nesting depth is capped
 * while serialising.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class SerialisationUtils
{
    // Maximum nesting depth for serialisation.
    private const int MaxSerialiseDepth = 10;

    private static string ManagerPath = "Assets/Game/Prefabs/Managers/SerialisationManager.prefab";

    #region API

    /// <summary>
    /// depth counts nesting. The top call raises it to 1 and each nested value receives its
    /// container's raised depth, so values ten levels deep, counting the top as one, come back as
    /// null.
    /// </summary>
    public static object Serialise(object obj, int depth = 0)
    {
        // Too deep, disregard
        if (++depth >= MaxSerialiseDepth)
        {
            return null;
        }

        if (obj == null)
        {
            return null;
        }
        
        Type type = obj.GetType();
        
        // Primitive types (int, string, float etc.)
        if (type.IsPrimitive || type == typeof(string))
        {
            return obj;
        }
        
        // Enum type
        if (type.IsEnum)
        {
            // Enums are stored by name, which Deserialise turns back into a value with Enum.Parse.
            return obj.ToString();
        }
        
        // List types
        if (type.GetInterface("IList") != null)
        {
            var list = (IList)obj;
            var arrayList = new ArrayList(list.Count);
            foreach (var item in list)
            {
                arrayList.Add(Serialise(item, depth));
            }
            return arrayList;
        }

        // Component
        if (type.IsClass)
        {
            if (type.IsSubclassOf(typeof(SerialisableComponent)))
            {

                // Use type mirroring magic to hack out a serialised blob
                var component = (Component)obj;
                var gameObject = component.gameObject;

                var hashtable = new Hashtable();
                
                // The result holds _name for the game object and the _type and public field values
                // written by SerialiseComponent. When other components exist it also holds a
                // _siblings array with one such table per component.
                hashtable["_name"] = gameObject.name;
                
                SerialiseComponent(component, hashtable, depth);
                
                // Other components on the object (except transforms)
                var components = new List<Component>(gameObject.GetComponents(typeof(Component)));
                components.Remove(component);
                // The serialised component itself is removed so it is not written twice, and
                // components whose exact type is Transform are skipped.
                components.RemoveAll(c => c.GetType() == typeof(Transform));

                if (components.Count > 0)
                {
                    var compArray = new ArrayList();
                    foreach (var comp in components)
                    {
                        var hash = new Hashtable();
                        SerialiseComponent(comp, hash, depth);
                        compArray.Add(hash);
                    }
                    hashtable["_siblings"] = compArray;
                }

                return hashtable;
            }

            if (type.IsSubclassOf(typeof(Component)))
            {
                var hashtable = new Hashtable();
                // Other components and ScriptableObjects are stored only as a reference name after
                // being registered with the manager; without a manager the name is an empty
                // string.
                hashtable["_ref"] = AddReference((Component)obj);
                return hashtable;
            }

            if (type.IsSubclassOf(typeof(ScriptableObject)))
            {
                var hashtable = new Hashtable();
                hashtable["_ref"] = AddReference((ScriptableObject)obj);
                return hashtable;
            }

            // Other classes become a table keyed by field name, covering every public field,
            // static ones included.
            var hashtable2 = new Hashtable();
            var fields = type.GetFields();
            foreach (var field in fields)
            {
                var value = field.GetValue(obj);
                hashtable2[field.Name] = Serialise(value, depth);
            }
            return hashtable2;
        }

        if (type.IsValueType)
        {
            var hashtable = new Hashtable();
            var fields = type.GetFields();
            foreach (var field in fields)
            {
                // Structs skip static fields and write only instance fields.
                if (!field.IsStatic)
                {
                    var value = field.GetValue(obj);
                    hashtable[field.Name] = Serialise(value, depth);
                }
            }
            return hashtable;
        }

        // A type reaching this point is returned as a message string in place of data, so no
        // exception is raised.
        return "Unhandled type: " + type.Name;
    }

    /// <summary>
    /// parent is the transform that newly created game objects are attached to. It is passed down
    /// so nested serialisable components land under the object created for their container.
    /// </summary>
    public static object Deserialise(Type type, object value, Transform parent = null)
    {
        // Primitive type
        if (type == typeof(int))
        {
            // Accepts a double or a numeric string. A double is truncated, so 3.7 becomes 3;
            // anything else, including null, gives 0.
            if (value is double)
            {
                return (int)((double)value);
            }
            int intV;
            if (value is string && int.TryParse((string)value, out intV))
            {
                return intV;
            }
            return 0;
        }

        if (type == typeof(float))
        {
            if (value is double)
            {
                return (float)((double)value);
            }
            float floatV;
            if (value is string && float.TryParse((string)value, out floatV))
            {
                return floatV;
            }
            return 0.0f;
        }
        
        if (type == typeof(bool))
        {
            if (value is bool)
            {
                return (bool)value;
            }
            bool boolV;
            if (value is string && bool.TryParse((string)value, out boolV))
            {
                return boolV;
            }
            return false;
        }
        
        if (type == typeof(string))
        {
            // null stays null; any other value becomes its text, so the number 5 becomes "5".
            return value == null ? null : value.ToString();
        }

        // Enum
        if (type.IsEnum)
        {
            // Parses the enum name written by Serialise; a name not defined in the enum makes
            // Enum.Parse throw.
            return Enum.Parse(type, value.ToString());
        }
        
        // Array types
        if (type.IsArray)
        {
            if (value == null)
            {
                return null;
            }
            var arrayList = (ArrayList)value;
            // The first constructor of an array type takes the length, so this allocates an array
            // of the right size, which is then filled by index.
            var list = (IList)type.GetConstructors()[0].Invoke(new object[] { arrayList.Count });
            var elementType = type.GetElementType();
            var c = 0;
            foreach (var element in (ArrayList)value)
            {
                list[c++] = Deserialise(elementType, element, parent);
            }
            return list;
        }
        
        // List types
        if (type.GetInterface("IList") != null)
        {
            if (value == null)
            {
                return null;
            }
            // Relies on the list type's first public constructor taking no arguments.
            // GetElementType is null for non-array types, so a generic list takes its element type
            // from its first generic argument.
            var list = (IList)type.GetConstructors()[0].Invoke(null);
            var elementType = type.GetElementType();
            if (type.IsGenericType)
            {
                elementType = type.GetGenericArguments()[0];
            }
            foreach (var element in (ArrayList)value)
            {
                list.Add(Deserialise(elementType, element, parent));
            }
            return list;
        }

        // Any given class
        if (type.IsClass)
        {
            if (value == null)
            {
                return null;
            }

            // Any value that is not a Hashtable, such as the "Unhandled type" string, deserialises
            // to null.
            if (value.GetType() != typeof(Hashtable))
            {
                return null;
            }

            var hashtable = (Hashtable)value;

            if (type.IsSubclassOf(typeof(SerialisableComponent)))
            {
                // Create an empty gameObject that we can parent existing object to. We need this because SetActive(false)
                // on the gameObject allows us to AddComponent and copy across all the values of all the other component
                // types we are serialising but not have them attempt to initialise themselves (like transform.localToWorld etc).
                var gameObject = new GameObject(hashtable.GetString("_name"));
                gameObject.SetActive(false);
                gameObject.transform.parent = parent;

                // Change parent so any new gameobject created are parented by this one and not the original parent
                parent = gameObject.transform;

                // The main component is returned, and sibling components are added to the same
                // inactive game object.
                var ret = DeserialiseComponent(hashtable, gameObject, parent);

                // Siblings
                var list = hashtable.GetArrayList("_siblings");
                foreach (Hashtable siblingHash in list)
                {
                    DeserialiseComponent(siblingHash, gameObject, parent);
                }
                return ret;
            }

            if (type.IsSubclassOf(typeof(Component)) || type.IsSubclassOf(typeof(ScriptableObject)))
            {
                // The name resolves to the first registered object with that name. It gives null
                // when there is no manager or no match.
                var key = hashtable.GetString("_ref");
                return GetReference(key);
            }

            // The first public parameterless constructor is used and its fields are filled from
            // the table; a class without one yields null.
            var constructors = type.GetConstructors();
            foreach (var cons in constructors)
            {
                if (cons.GetParameters().Length == 0)
                {
                    var newObj = cons.Invoke(null);
                    DeserialiseFields(newObj, hashtable, parent);
                    return newObj;
                }
            }

            // Shouldn't get here
            return null;
        }

        // Can occur for things like Vector3
        if (type.IsValueType)
        {
            // The struct is created zeroed without running a constructor. Its fields are then set
            // on the boxed value, and that boxed value is returned.
            var newObj = FormatterServices.GetUninitializedObject(type);
            var hashtable = (Hashtable)value;
            DeserialiseFields(newObj, hashtable, parent);
            return newObj;
        }

        return null;
    }

    #endregion

    #region Helpers

    /**
     * Serialises the given component into the hashtable
     */
    private static void SerialiseComponent(Component component, Hashtable hashtable, int depth)
    {
        hashtable["_type"] = component.GetType().FullName;
        // Every public field is written, static ones included, but DeserialiseFields assigns only
        // instance fields.
        var fields = component.GetType().GetFields();
        foreach (var field in fields)
        {
            var value = field.GetValue(component);
            hashtable[field.Name] = Serialise(value, depth);
        }
    }

    /**
     * Deserialise a component from the given hashtable and place it on game object
     */
    private static Component DeserialiseComponent(Hashtable hashtable, GameObject gameObject, Transform parent)
    {
        var typeName = hashtable.GetString("_type");

        var type = typeof(Component);
        // When _type is missing or empty, the component is added as plain Component.
        if (!String.IsNullOrEmpty(typeName))
        {
            // Type.GetType with a name that is not assembly-qualified searches only the executing
            // assembly and mscorlib. An unresolved name returns null, and nothing is added to the
            // game object.
            type = Type.GetType(typeName);
            if (type == null)
            {
                return null;
            }
        }
        var comp = gameObject.AddComponent(type);
        DeserialiseFields(comp, hashtable, parent);
        return comp;
    }

    private static void DeserialiseFields(object obj, Hashtable hashtable, Transform parent)
    {
        var fields = obj.GetType().GetFields();
        foreach (var field in fields)
        {
            if (!field.IsStatic)
            {
                // A field missing from the table is read as null, so it receives the fallback for
                // its type, such as 0 for int or null for a class, instead of keeping its initial
                // value.
                var fieldValue = Deserialise(field.FieldType, hashtable[field.Name], parent);
                field.SetValue(obj, fieldValue);
            }
        }
    }

    #endregion

    #region Manager access

    private static SerialisationManager GetManager()
    {
        var result = SerialisationManager.Instance;
        // Uses Unity's object truth test, so a destroyed manager counts as missing.
        if (!result)
        {
            return null;
        }
        return result;
    }

    private static string AddReference(Object obj)
    {
        var manager = GetManager();
        // Without a manager the reference name is empty, and GetReference later gives null.
        return manager ? manager.AddReference(obj) : String.Empty;
    }

    private static Object GetReference(string refName)
    {
        var manager = GetManager();
        return manager ? manager.GetReference(refName) : null;
    }

    #endregion
}
