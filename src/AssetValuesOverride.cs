/*
 * Flattens objects into named override parameters and writes stored values back into the same
 * paths, using reflection over fields that carry OverridableAttribute. Paths start from an empty
 * prefix and join field names with ".", list items with "[i]" and list lengths with ".Count", so a
 * top-level list field "items" yields ".items[0]", ".items[1]" and ".items.Count". ProcessObject
 * appends such rows to the static paramList. The public OverrideValues loads the Overrides table
 * once into the static assetTypes cache, grouped by type name, then asset ID, then path. It then
 * resolves the object's own entry and applies every matching path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Reflection;


public class AssetValuesOverride
{
	/// <summary>
	/// Relative name handed to SqliteDatabase in LoadValues; databasePath joins the same name to
	/// Unity's persistent data folder.
	/// </summary>
	public static string databaseFileName
	{
		get
		{
			return "assetValues.db";
		}
	}
	
	public static string databasePath
	{
		get
		{
			return Application.persistentDataPath + "/" + databaseFileName;
		}
	}
	
	/// <summary>
	/// Only ProductAsset instances yield an ID; any other object, and null, gives the empty string,
	/// so all other assets of one type share the asset key "" in the cache.
	/// </summary>
	public static string GetObjectID(object obj)
	{
		ProductAsset asset = obj as ProductAsset;
		if (asset != null)
		{
			return asset.id;
		}

		return string.Empty;
	}
	
	#region RegisterValues
	
	/// <summary>
	/// Rows gathered by ProcessObject; each is tagged with currentAsset and currentType as they
	/// stand when the row is added.
	/// </summary>
	private static List<ParameterData> paramList;
	private static string currentType;
	private static string currentAsset;
	
	/// <summary>
	/// Checks are ordered: a ScriptableObject stores its ID, a DynamicEnumBase its m_value, and a
	/// string or primitive its ToString(); anything else is walked field by field. For example, an
	/// Overridable List&lt;int&gt; "costs" holding {5, 7} at prefix "" adds ".costs[0]"="5",
	/// ".costs[1]"="7", then ".costs.Count"="2".
	/// </summary>
	private static void ProcessObject(Type type, object obj, string prefix)
	{
		if (obj is ScriptableObject)
		{
			ScriptableObject val = obj as ScriptableObject;
			paramList.Add(new ParameterData(prefix, GetObjectID(val), currentAsset, currentType));
		}
		else if (obj is DynamicEnumBase)
		{
			DynamicEnumBase val = obj as DynamicEnumBase;
			paramList.Add(new ParameterData(prefix, val.m_value, currentAsset, currentType));
		}
		else if (obj is string || type.IsPrimitive)
		{
			paramList.Add(new ParameterData(prefix, obj.ToString(), currentAsset, currentType));
		}
		else
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo[] fields = type.GetFields(flags);
			foreach (FieldInfo field in fields)
			{
				// Only fields with OverridableAttribute produce rows; all other fields, including
				// nested objects behind them, are skipped.
				foreach (var attr in field.GetCustomAttributes(false))
				{
					OverridableAttribute overAttr = attr as OverridableAttribute;
					if (overAttr != null)
					{
						Type fieldType = field.FieldType;
	
						if (fieldType.IsSubclassOf(typeof(ScriptableObject)))
						{
							ScriptableObject fieldValue = (field.GetValue(obj) as ScriptableObject);
							paramList.Add(new ParameterData(prefix + "." + field.Name, GetObjectID(fieldValue), currentAsset, currentType));
						}
						else if (fieldType != typeof(string) && fieldType.GetInterface("IEnumerable") != null)
						{
							int count = 0;
							string paramPrefix = prefix + "." + field.Name;
							IEnumerable collection = field.GetValue(obj) as IEnumerable;
	
							foreach (object fieldValue in collection)
							{
								// count++ hands out 0, 1, 2, … as indexes, and each item is
								// dispatched on its runtime type, so boxed ints reach the
								// primitive branch.
								ProcessObject(fieldValue.GetType(), fieldValue, paramPrefix + "[" + (count++) + "]");
							}
	
							// The Count row follows its items and equals the number enumerated;
							// OverrideValues reads this path to resize the list before applying
							// items.
							paramList.Add(new ParameterData(prefix + "." + field.Name + ".Count", count.ToString(), currentAsset, currentType));
						}
						else if (fieldType.IsClass)
						{
							object fieldValue = field.GetValue(obj);
							// Recursion uses the value's runtime type, so fields of a derived
							// class are walked as well.
							ProcessObject(fieldValue.GetType(), fieldValue, prefix + "." + field.Name);
						}
						else
						{
							// Remaining value types, enums included, are stored via ToString(); an
							// enum therefore stores its name, which ValueToObject later reads back
							// with Enum.Parse.
							paramList.Add(new ParameterData(prefix + "." + field.Name, field.GetValue(obj).ToString(), currentAsset, currentType));
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the same path/value pairs as text, one "path: value\n" line each. It differs from
	/// ProcessObject: lists are found through IList, the Count line comes before the items, enums
	/// print via Enum.GetName, and DynamicEnumBase gets no special case.
	/// </summary>
	private static string ProcessObjectDbg(Type type, object obj, string prefix)
	{
		if (obj is ScriptableObject)
		{
			ScriptableObject val = obj as ScriptableObject;
			return prefix + ": " + GetObjectID(val) + "\n";
		}
		else if (obj is string || type.IsPrimitive)
		{
			return prefix + ": " + obj.ToString() + "\n";
		}
		else
		{
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			FieldInfo[] fields = type.GetFields(flags);
			string dbg = string.Empty;
	
			foreach (FieldInfo field in fields)
			{
				foreach (var attr in field.GetCustomAttributes(false))
				{
					OverridableAttribute overAttr = attr as OverridableAttribute;
					if (overAttr != null)
					{
						Type fieldType = field.FieldType;
	
						if (fieldType.IsSubclassOf(typeof(ScriptableObject)))
						{
							ScriptableObject fieldValue = (field.GetValue(obj) as ScriptableObject);
							dbg += prefix + "." + field.Name + ": " + GetObjectID(fieldValue) + "\n";
						}
						else if (fieldType.GetInterface("IList") != null)
						{
							int count = 0;
							string paramPrefix = prefix + "." + field.Name;
							IList collection = field.GetValue(obj) as IList;
							string subDbg = string.Empty;
	
							foreach (object fieldValue in collection)
							{
								subDbg += ProcessObjectDbg(fieldValue.GetType(), fieldValue, paramPrefix + "[" + (count++) + "]");
							}
	
							dbg += paramPrefix + ".Count: " + count + "\n" + subDbg;
						}
						else if (fieldType.IsClass)
						{
							object fieldValue = field.GetValue(obj);
							dbg += ProcessObjectDbg(fieldValue.GetType(), fieldValue, prefix + "." + field.Name);
						}
						else if (fieldType.IsEnum)
						{
							dbg += prefix + "." + field.Name + ": " + Enum.GetName(field.FieldType, field.GetValue(obj)) + "\n";
						}
						else
						{
							dbg += prefix + "." + field.Name + ": " + field.GetValue(obj).ToString() + "\n";
						}
					}
				}
			}
	
			return dbg;
		}
	}
	#endregion RegisterValues
	
	#region LoadCache
	/// <summary>
	/// All stored parameters of one asset, keyed by full path such as ".items[2]".
	/// </summary>
	private class AssetData
	{
		public Dictionary<string, ParameterData> parameters = new Dictionary<string, ParameterData>();

		public AssetData() { }

		public void SetValue(string paramName, string paramValue, string assetName, string assetType)
		{
			// A repeated path overwrites the earlier entry in place, so the last row read for a
			// path wins.
			if (parameters.ContainsKey(paramName))
			{
				parameters[paramName].Set(paramName, paramValue, assetName, assetType);
			}
			else
			{
				parameters.Add(paramName, new ParameterData(paramName, paramValue, assetName, assetType));
			}
		}
	}

	/// <summary>
	/// Assets of one type, keyed by the asset ID that GetObjectID returns; GetAssetData creates an
	/// empty entry on first request.
	/// </summary>
	private class TypeData
	{
		public Dictionary<string, AssetData> assets = new Dictionary<string, AssetData>();

		public TypeData() { }

		public AssetData GetAssetData(string assetName)
		{
			if (assets.ContainsKey(assetName))
			{
				return assets[assetName];
			}
			else
			{
				AssetData retVal = new AssetData();
				assets.Add(assetName, retVal);
				return retVal;
			}
		}
	}

	private class ParameterData
	{
		public string typeName;
		public string assetName;
		public string parameterName;
		public string value;

		public ParameterData() { }

		/// <summary>
		/// Argument order is name, value, asset, type, which is the reverse of the field order
		/// above.
		/// </summary>
		public ParameterData(string _paramName, string _paramValue, string _assetName, string _assetType)
		{
			typeName = _assetType;
			assetName = _assetName;
			parameterName = _paramName;
			value = _paramValue;
		}

		public void Set(string _paramName, string _paramValue, string _assetName, string _assetType)
		{
			typeName = _assetType;
			assetName = _assetName;
			parameterName = _paramName;
			value = _paramValue;
		}
	}

	/// <summary>
	/// Null until the first public OverrideValues call triggers LoadValues; keyed by the short
	/// class name from Type.Name.
	/// </summary>
	private static Dictionary<string, TypeData> assetTypes;

	private static string ObjectToString(object obj)
	{
		// Null cells become the empty string; any non-null cell passes through only when it
		// already is a string, otherwise the as-cast yields null.
		return (obj == null ? string.Empty : obj as string);
	}

	private static TypeData GetTypeData(string typeName)
	{
		if (assetTypes.ContainsKey(typeName))
		{
			return assetTypes[typeName];
		}
		else
		{
			TypeData retVal = new TypeData();

			assetTypes.Add(typeName, retVal);

			return retVal;
		}
	}

	/// <summary>
	/// Caches the current type and asset so consecutive rows for the same asset skip dictionary
	/// lookups. Row order does not affect the result, because the lookups get or create. For rows
	/// (Shop,A), (Shop,A), (Shop,B), (Car,A), lookups occur at the first, third and fourth row.
	/// </summary>
	private static void LoadValues()
	{
		string query = "SELECT TypeName, AssetName, ParameterName, ParameterValue FROM Overrides";
		SqliteDatabase database = new SqliteDatabase(databaseFileName, false);

		// The cache is created before the query runs, so a failed query leaves it empty rather
		// than null, and OverrideValues does not retry loading.
		assetTypes = new Dictionary<string, TypeData>();

		string currentTypeName = string.Empty;
		TypeData currentTypeData = null;

		string currentAssetName = string.Empty;
		AssetData currentAssetData = null;

		try
		{
			DataTable table = database.ExecuteQuery(query);

			foreach (DataRow row in table.Rows)
			{
				string typeName = ObjectToString(row["TypeName"]);
				string assetName = ObjectToString(row["AssetName"]);
				string paramName = ObjectToString(row["ParameterName"]);
				string paramValue = ObjectToString(row["ParameterValue"]);

				// A type change must also refetch the asset, because AssetData lives under its
				// type; otherwise an asset name equal to the previous one would reuse the other
				// type's entry.
				if (typeName != currentTypeName)
				{
					currentTypeName = typeName;
					currentTypeData = GetTypeData(typeName);
					currentAssetName = assetName;
					currentAssetData = currentTypeData.GetAssetData(assetName);
				}
				else if (assetName != currentAssetName)
				{
					currentAssetName = assetName;
					currentAssetData = currentTypeData.GetAssetData(assetName);
				}

				currentAssetData.SetValue(paramName, paramValue, assetName, typeName);
			}
		}
		catch (SqliteException e)
		{
			UnityEngine.Debug.LogError("[DB Exception]: " + e.ToString() + "\n" + "Query: " + query);
		}
	}

	private static ScriptableObject GetAssetValue(AssetData assetData, string parameterName, Type assetType)
	{
		if (assetData.parameters.ContainsKey(parameterName))
		{
			string assetName = assetData.parameters[parameterName].value;

			if (assetType.FullName == typeof(ProductAsset).FullName)
			{
				Util.Assert(false);
			}
		}

		return null;
	}

	private static string GetStringValue(AssetData assetData, string parameterName)
	{
		// A path with no stored row yields the empty string; callers still convert and assign that
		// result.
		if (assetData.parameters.ContainsKey(parameterName))
		{
			return assetData.parameters[parameterName].value;
		}

		return string.Empty;
	}

	/// <summary>
	/// Copies recursively: primitives, strings and ScriptableObjects are returned as the same
	/// reference, and arrays are rejected with null. Lists get a new list of cloned items. Every
	/// other object gets a new instance whose public and non-public instance fields are cloned one
	/// by one.
	/// </summary>
	public static object DeepClone(object refObj)
	{
		if (refObj == null)
		{
			return null;
		}

		Type refType = refObj.GetType();

		if (refType.IsPrimitive || (refObj is ScriptableObject) || (refObj is string))
		{
			return refObj;
		}

		if (refType.IsArray)
		{
			UnityEngine.Debug.LogError("Arrays not supported - replace them with List<>");
			return null;
		}

		// Activator.CreateInstance needs a public parameterless constructor on the runtime type.
		object retVal = Activator.CreateInstance(refType);

		// Lists are handled before the field copy, so items are cloned through Add; copying a
		// List<T>'s internal fields would reach its backing array, which the array branch turns
		// into null.
		if (refType.GetInterface("IList") != null)
		{
			IList refArray = refObj as IList;
			IList newArray = Activator.CreateInstance(refType) as IList;

			int size = refArray.Count;
			for (int i = 0; i < size; i++)
			{
				newArray.Add(DeepClone(refArray[i]));
			}

			return newArray;
		}

		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		FieldInfo[] fields = refType.GetFields(flags);

		foreach (FieldInfo field in fields)
		{
			Type fieldType = field.FieldType;
			object value = field.GetValue(refObj);

			field.SetValue(retVal, DeepClone(value));
		}

		return retVal;
	}

	/// <summary>
	/// Trims items from the end, or grows the list by appending deep clones of its last item. An
	/// empty list instead gets new items of its first generic argument, with "" for strings. For
	/// example, [a, b] resized to 4 becomes [a, b, clone(b), clone(b)], and resized to 1 becomes
	/// [a].
	/// </summary>
	private static void ResizeCollection(object obj, int nItems)
	{
		IList list = obj as IList;
		int nCurrItems = list.Count;

		while (nCurrItems > nItems)
		{
			list.RemoveAt(--nCurrItems);
		}

		if (nCurrItems == nItems)
		{
			return;
		}

		object lastItem = null;
		Type itemType = null;

		if (nCurrItems > 0)
		{
			lastItem = list[nCurrItems - 1];
		}
		else
		{
			itemType = obj.GetType().GetGenericArguments()[0];
		}

		// Post-increment makes this loop run nItems − nCurrItems times, e.g. twice when growing
		// from 2 to 4.
		while (nCurrItems++ < nItems)
		{
			if (lastItem != null)
			{
				list.Add(DeepClone(lastItem));
			}
			else if (itemType == typeof(string))
			{
				list.Add(string.Empty);
			}
			else
			{
				list.Add(Activator.CreateInstance(itemType));
			}
		}
	}

	/// <summary>
	/// Returns true for the leaf kinds it converts (ScriptableObject subclasses, enums, string,
	/// int, float) so callers assign retObj. It returns false otherwise, and callers then recurse
	/// into classes. Other value types such as bool or double are therefore left unchanged.
	/// </summary>
	private static bool ValueToObject(Type fieldType, AssetData assetData, string fieldName, out object retObj)
	{
		if (fieldType.IsSubclassOf(typeof(ScriptableObject)))
		{
			retObj = GetAssetValue(assetData, fieldName, fieldType);
			return true;
		}
		if (fieldType.IsEnum)
		{
			retObj = Enum.Parse(fieldType, GetStringValue(assetData, fieldName));
			return true;
		}
		else if (fieldType == typeof(string))
		{
			retObj = GetStringValue(assetData, fieldName);
			return true;
		}
		else if (fieldType == typeof(int))
		{
			retObj = Util.ParseInt(GetStringValue(assetData, fieldName));
			return true;
		}
		else if (fieldType == typeof(float))
		{
			retObj = Util.ParseFloat(GetStringValue(assetData, fieldName));
			return true;
		}

		retObj = null;
		return false;
	}

	/// <summary>
	/// Builds paths exactly as ProcessObject does, so stored names must match what was registered.
	/// Lists are detected here through IList rather than IEnumerable.
	/// </summary>
	private static void OverrideValues(object obj, AssetData assetData, string prefix)
	{
		Type type = obj.GetType();
		BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		FieldInfo[] fields = type.GetFields(flags);

		foreach (FieldInfo field in fields)
		{
			foreach (var attr in field.GetCustomAttributes(false))
			{
				OverridableAttribute overAttr = attr as OverridableAttribute;
				if (overAttr != null)
				{
					string paramName = prefix + "." + field.Name;
					Type fieldType = field.FieldType;

					if (fieldType.GetInterface("IList") != null)
					{
						// The length is applied first so that every index up to fieldSetSize
						// exists before items are read and written.
						int fieldSetSize = Util.ParseInt(GetStringValue(assetData, paramName + ".Count"));

						IList collection = field.GetValue(obj) as IList;

						ResizeCollection(collection, fieldSetSize);

						for (int i = 0; i < fieldSetSize; i++)
						{
							string fieldIndexPrefix = paramName + "[" + i + "]";
							// Each item is dispatched on its runtime type; DynamicEnumBase items
							// are changed in place through m_value.
							object currItem = collection[i];
							Type currItemType = currItem.GetType();

							if (currItemType.IsSubclassOf(typeof(DynamicEnumBase)))
							{
								var cast = currItem as DynamicEnumBase;
								cast.m_value = GetStringValue(assetData, fieldIndexPrefix);
							}
							else
							{
								object value;

								if (ValueToObject(currItemType, assetData, fieldIndexPrefix, out value))
								{
									// Converted values are new objects, not mutations, so they
									// must be stored back into the list slot.
									collection[i] = value;
								}
								else if (currItemType.IsClass)
								{
									// Class items are overridden in place, so no write-back is
									// needed.
									OverrideValues(collection[i], assetData, fieldIndexPrefix);
								}
							}
						}
					}
					else if (fieldType.IsSubclassOf(typeof(DynamicEnumBase)))
					{
						var cast = field.GetValue(obj) as DynamicEnumBase;
						cast.m_value = GetStringValue(assetData, paramName);
						field.SetValue(obj, cast);
					}
					else
					{
						object value;

						if (ValueToObject(fieldType, assetData, paramName, out value))
						{
							field.SetValue(obj, value);
						}
						else if (fieldType.IsClass)
						{
							// The nested object is modified in place under the longer path, e.g.
							// ".reward" then ".reward.amount".
							object fieldObj = field.GetValue(obj);
							OverrideValues(fieldObj, assetData, paramName);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads the cache on first use, then finds rows by the object's short type name and its
	/// GetObjectID key. Objects whose type or ID has no rows are left untouched, and any
	/// non-ProductAsset object matches the rows stored with an empty AssetName.
	/// </summary>
	public static void OverrideValues(object obj)
	{
		if (assetTypes == null)
		{
			LoadValues();
		}

		string assetType = obj.GetType().Name;

		if (!assetTypes.ContainsKey(assetType))
		{
			return;
		}

		TypeData currentTypeData = assetTypes[assetType];
		string assetID = GetObjectID(obj);

		if (currentTypeData.assets.ContainsKey(assetID))
		{
			OverrideValues(obj, currentTypeData.assets[assetID], string.Empty);
		}
	}
	#endregion //LoadCache
}
