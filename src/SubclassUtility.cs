/*
 * Builds one shared registry per type argument T, created on first use. It holds an instance of
 * every concrete subclass of T declared in T's assembly, keyed by simple type name and sorted by
 * name. Lookups return that same instance every time, so callers share its state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

public class SubclassUtility<T> where T : class
{
	private List<KeyValuePair<string, T>> objectList = null;
	private List<string> subclassNames = null;

	// Singleton object
	private static SubclassUtility<T> ms_instance = null;
    private static SubclassUtility<T> Instance
    {
        get
		{
			if(ms_instance == null)
			{
				ms_instance = new SubclassUtility<T>();
				// A null argument array makes CreateInstance use each subclass's parameterless
				// constructor; a subclass without one throws here.
				ms_instance.MakeEnumerableOfType(null);
			}
			return ms_instance;
		}
    }
	public static List<string> SubclassNames
	{
		get{ return SubclassUtility<T>.Instance.subclassNames;}
	}
	public void MakeEnumerableOfType(params object[] constructorArgs)
	{
		// The build runs once; later calls leave the existing list as is.
		if(objectList == null)
		{
			objectList = new List<KeyValuePair<string, T>>();
			foreach (Type type in Assembly.GetAssembly(typeof(T)).GetTypes())
			{
				if (type.IsClass && !type.IsAbstract && type.IsSubclassOf(typeof(T)))
				{
					objectList.Add(new KeyValuePair<string, T>(type.Name, (T)Activator.CreateInstance(type, constructorArgs)));
				}
			}
			
			objectList.Sort(delegate(KeyValuePair<string, T> x, KeyValuePair<string, T> y)
			{
				return x.Key.CompareTo(y.Key);
			});
			subclassNames = new List<string>();
			foreach(KeyValuePair<string, T> pair in objectList)
				subclassNames.Add(pair.Key);
		}
	}

	public static T GetObjectInstance(string subclassName)
	{
		// An unknown name finds a default pair, so the result is null.
		var objectInstance = SubclassUtility<T>.Instance.objectList.Find(x => x.Key == subclassName);
		return objectInstance.Value;
	}
}
