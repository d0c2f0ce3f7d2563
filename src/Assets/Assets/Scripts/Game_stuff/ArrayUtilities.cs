/*
 * Grows and shrinks arrays passed by ref, for several element types, by building a new array and
 * assigning it back through the reference so callers see the new length. Add methods copy the old
 * elements into an array one longer and put the item last; a null array becomes a one-element
 * array. Remove methods first overwrite every match with null, or with a marker for Vector2. They
 * then copy the remaining entries in order into an array one shorter. Contains methods scan
 * linearly with ==.
 */
using UnityEngine;

public class ArrayUtilities : MonoBehaviour {

	

	/// <summary>
	/// Returns the index of the added item, which is always the last slot. Example: a 3-element
	/// array becomes 4 long and 3 is returned.
	/// </summary>
	public static int AddToGameObjectArray(GameObject item, ref GameObject[] array)
	{
		if(array == null)
		{
			array = new GameObject[1];
			array[0] = item;
			return 0;
		}

		GameObject[] tempItems = new GameObject[array.Length + 1];

		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}

		array = tempItems;
		array[array.Length - 1] = item;
		return array.Length - 1;

	}

	/// <summary>
	/// A null array is treated as empty and yields false.
	/// </summary>
	public static bool GameObjectArrayContains(GameObject item, ref GameObject[] array)
	{


		if(array == null)
		{
			return false;
		}


		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				return true;
			}
		}

		return false;
	}




	/// <summary>
	/// Returns -1 when the array is null, empty or lacks the item, 0 when a one-element array is
	/// emptied, and otherwise the index the removed item had. Example: [a, b, c] minus b gives [a,
	/// null, c], which is copied to [a, c], returning 1.
	/// </summary>
	public static int RemoveFromGameObjectArray(GameObject item, ref GameObject[] array)
	{
		if(array == null)
		{
			return -1;
		}
		
		if(array.Length == 0)
		{
			return -1;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				// The null marks the slot for the copy pass below; every match is marked, not just
				// the first.
				array[i] = null;
				found = true;
			}
		}
		
		if(!found)
		{
			return -1;
		}
		
		// A one-element array holding the item becomes empty without the copy pass.
		if(array.Length <= 1)
		{
			array = new GameObject[0];
			return 0;
		}
		
		int indexAt = -1;
		
		int j = 0;
		GameObject[] newArray = new GameObject[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}else{
				// If several slots are null, the index of the last one is kept.
				indexAt = i;
			}
		}
		
		array = newArray;
		
		return indexAt;
	}





	/// <summary>
	/// Unlike the remove methods, this sizes the result with a first counting pass, so any number
	/// of nulls is dropped. Unity's overloaded null check also treats destroyed objects as null, so
	/// destroyed entries are cleared too. A null array becomes an empty one.
	/// </summary>
	public static void CleanGameObjectArray(ref GameObject[] array)
	{
		if(array == null)
		{
			array = new GameObject[0];
			return;
		}
		if(array.Length == 0)
		{
			return;
		}
		
		int nonNullCount = 0;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				nonNullCount ++;
			}
			
		}
		
		
		int j = 0;
		GameObject[] newArray = new GameObject[nonNullCount]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}
			
		}
		
		array = newArray;
		
	}

	public static int AddToTransformArray(Transform item, ref Transform[] array)
	{
		if(array == null)
		{
			array = new Transform[1];
			array[0] = item;
			return 0;
		}
		
		Transform[] tempTransforms = new Transform[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempTransforms[i] = array[i];
		}
		
		array = tempTransforms;
		array[array.Length - 1] = item;
		return array.Length - 1;
		
	}





	
	/// <summary>
	/// Returns nothing, unlike the GameObject version, so callers cannot learn where the item was.
	/// </summary>
	public static void RemoveFromTransformArray(Transform item, ref Transform[] array)
	{
		if(array == null)
		{
			return;
		}
		
		if(array.Length == 0)
		{
			return;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = null;
				found = true;
			}
		}
		
		if(!found)
		{
			return;
		}
		
		if(array.Length <= 1)
		{
			array = new Transform[0];
			return;
		}
		
		int j = 0;
		Transform[] newArray = new Transform[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
	}





	public static void AddToVector2Array(Vector2 item, ref Vector2[] array)
	{
		if(array == null)
		{
			array = new Vector2[1];
			array[0] = item;
			return;
		}
		
		Vector2[] tempItems = new Vector2[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
		
	}
	
	
	
	public static bool Vector2ArrayContains(Vector2 item, ref Vector2[] array)
	{
		
		
		if(array == null)
		{
			return false;
		}
		
		
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				return true;
			}
		}
		
		return false;
	}



	/// <summary>
	/// Vector2 is a value type, so removal writes a marker with float.Epsilon in both components
	/// instead of null. It later skips every element equal to that marker.
	/// </summary>
	public static void RemoveFromVector2Array(Vector2 item, ref Vector2[] array)
	{
		if(array == null)
		{
			return;
		}
		
		if(array.Length == 0)
		{
			return;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = Vector2.one * float.Epsilon;
				found = true;
			}
		}
		
		if(!found)
		{
			return;
		}
		
		if(array.Length <= 1)
		{
			array = new Vector2[0];
			return;
		}
		
		int j = 0;
		Vector2[] newArray = new Vector2[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			// Matching above uses Vector2 ==, which Unity treats as approximate, while this skip
			// test uses exact Equals against the marker.
			if(!array[i].Equals(Vector2.one * float.Epsilon))
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
	}


	public static int AddToStringArray(string item, ref string[] array)
	{
		if(array == null)
		{
			array = new string[1];
			array[0] = item;
			return 0;
		}
		
		string[] tempItems = new string[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
		return array.Length - 1;

	}

	/// <summary>
	/// Returns the first index whose string equals the item by value, or -1 for no match or a null
	/// array. The array is only read, so it is not passed by ref.
	/// </summary>
	public static int StringArrayContainsAt(string item, string[] array)
	{
		if(array == null)
		{
			return -1;
		}
		
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				return i;
			}
		}
		
		return -1;

	}

	public static void RemoveFromStringArray(string item, ref string[] array)
	{
		if(array == null)
		{
			return;
		}

		if(array.Length == 0)
		{
			return;
		}

		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = null;
				found = true;
			}
		}

		if(!found)
		{
			return;
		}

		if(array.Length <= 1)
		{
			array = new string[0];
			return;
		}

		int j = 0;
		string[] newArray = new string[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null )
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
	}

	/// <summary>
	/// Returns nothing, so the caller finds the new item at array.Length - 1; the int version below
	/// works the same way.
	/// </summary>
	public static void AddToByteArray(byte item, ref byte[] array)
	{
		if(array == null)
		{
			array = new byte[1];
			array[0] = item;
			return;
		}
		
		byte[] tempItems = new byte[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
	}

	public static void AddToIntArray(int item, ref int[] array)
	{
		if(array == null)
		{
			array = new int[1];
			array[0] = item;
			return;
		}
		
		int[] tempItems = new int[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
	}





	/// <summary>
	/// The ability, creature and dynamic-object adds and removes follow the same grow and
	/// mark-and-compact scheme as the GameObject ones, but their removes return nothing.
	/// </summary>
	public static int AddToAbilityArray(BaseAbility item, ref BaseAbility[] array)
	{
		if(array == null)
		{
			array = new BaseAbility[1];
			array[0] = item;
			return 0;
		}
		
		BaseAbility[] tempItems = new BaseAbility[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
		return array.Length - 1;
		
	}



	
	public static void RemoveFromAbilityArray(BaseAbility item, ref BaseAbility[] array)
	{
		if(array == null)
		{
			return ;
		}
		
		if(array.Length == 0)
		{
			return ;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = null;
				found = true;
			}
		}
		
		if(!found)
		{
			return ;
		}
		
		if(array.Length <= 1)
		{
			array = new BaseAbility[0];
			return ;
		}
		
		int j = 0;
		BaseAbility[] newArray = new BaseAbility[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
		
	}





	public static int AddToCreatureArray(CreatureScript item, ref CreatureScript[] array)
	{
		if(array == null)
		{
			array = new CreatureScript[1];
			array[0] = item;
			return 0;
		}
		
		CreatureScript[] tempItems = new CreatureScript[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
		return array.Length - 1;
		
	}




	
	public static void RemoveFromCreatureArray(CreatureScript item, ref CreatureScript[] array)
	{
		if(array == null)
		{
			return ;
		}
		
		if(array.Length == 0)
		{
			return ;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = null;
				found = true;
			}
		}
		
		if(!found)
		{
			return ;
		}
		
		if(array.Length <= 1)
		{
			array = new CreatureScript[0];
			return ;
		}
		
		int j = 0;
		CreatureScript[] newArray = new CreatureScript[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
		
	}



	public static int AddToDynamicObjArray(DynamicObject item, ref DynamicObject[] array)
	{
		if(array == null)
		{
			array = new DynamicObject[1];
			array[0] = item;
			return 0;
		}
		
		DynamicObject[] tempItems = new DynamicObject[array.Length + 1];
		
		for (int i = 0; i < array.Length; i++)
		{
			tempItems[i] = array[i];
		}
		
		array = tempItems;
		array[array.Length - 1] = item;
		return array.Length - 1;
		
	}
	
	
	

	
	public static void RemoveFromDynamicObjArray(DynamicObject item, ref DynamicObject[] array)
	{
		if(array == null)
		{
			return ;
		}
		
		if(array.Length == 0)
		{
			return ;
		}
		
		bool found = false;
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] == item)
			{
				array[i] = null;
				found = true;
			}
		}
		
		if(!found)
		{
			return ;
		}
		
		if(array.Length <= 1)
		{
			array = new DynamicObject[0];
			return ;
		}
		
		int j = 0;
		DynamicObject[] newArray = new DynamicObject[array.Length -1]; 
		for (int i = 0; i < array.Length; i++)
		{
			if(array[i] != null)
			{
				newArray[j] = array[i];
				j ++;
			}
		}
		
		array = newArray;
		
	}

}
