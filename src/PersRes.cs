using UnityEngine;

/// <summary>
/// Asset Persons/&lt;name&gt; naming the person prefab a level spawns.
/// </summary>
public class PersRes : ScriptableObject
{
	public SpinePerson prefab;
}
