/*
 * Scans every loaded MonoBehaviour, inactive ones and assets included, by reflection. It logs each
 * public field holding null or a destroyed GameObject, unless the field carries
 * AllowedAsNullInInspector, and returns true only when nothing was logged.
 */
using UnityEngine;
using System;
using System.Reflection;

[AttributeUsage(AttributeTargets.Field)]
public class AllowedAsNullInInspector : Attribute {}

public class PublicFieldInspector : MonoBehaviour
{
	public static bool InspectPublicFieldsForNulls()
	{
		MonoBehaviour[] scripts = (MonoBehaviour[]) Resources.FindObjectsOfTypeAll(typeof(MonoBehaviour));

		bool anErrorOccurred = false;

		foreach (MonoBehaviour script in scripts)
		{
			FieldInfo[] fields = script.GetType().GetFields();
			
			foreach (FieldInfo field in fields)
			{
				Attribute attribute = Attribute.GetCustomAttribute(field, typeof(AllowedAsNullInInspector));

				if (attribute != null)
					continue;

				object fieldObj = field.GetValue(script);
				
				if (fieldObj == null)
				{
					Debug.LogError("[" + field.FieldType + "]" + script.name + "." + field.Name + " == null", script);
					anErrorOccurred = true;
				}
				else
				{
					try
					{
						// The cast fails for any value that is not a GameObject, so the catch
						// skips it; for GameObjects, Unity's overloaded == also reports destroyed
						// objects as null.
						GameObject obj = (GameObject)fieldObj;

						if (obj == null)
						{
							Debug.LogError("[" + field.FieldType + "]" + script.name + "." + field.Name + " == null", script);
							anErrorOccurred = true;
						}
					}
					catch (InvalidCastException)
					{
						continue;
					}
				}
			}
		}

		return !anErrorOccurred;
	}
}
