using UnityEngine;

/// <summary>
/// Marks the fire-rain effect prefab; GameLevel.startFireRain copies its object and times the rain
/// by the copy's particle system.
/// </summary>
public class FireRain : MonoBehaviour
{
}
