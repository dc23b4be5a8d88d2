using UnityEngine;

/// <summary>
/// Pickup entry with a creation probability.
/// </summary>
[System.Serializable]
public struct PickupEntry
{
    public GameObject prefab;
    public float probability;
}
