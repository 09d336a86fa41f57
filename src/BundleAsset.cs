/*
 * Wraps a loaded Unity object, casts it to a requested type, and sorts by that object's name;
 * subclasses attach it on Link and detach it on Unlink.
 */
using UnityEngine;

public abstract class BundleAsset : System.IComparable
{
	public Object obj;

	public T GetObject<T>() where T : Object
	{
		return obj as T;
	}
	
	public int CompareTo(object obj)
   	{
        BundleAsset a = obj as BundleAsset;
        return this.obj.name.CompareTo(a.obj.name);
	}

    public abstract void Link();
    public abstract void Unlink();
}
