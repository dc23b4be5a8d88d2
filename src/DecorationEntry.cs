using UnityEngine;

/// <summary>
/// Defines a prefab that can be used when decorating.
/// </summary>
[System.Serializable]
public struct DecorationEntry
{
    public GameObject prefab;
    public Vector2 rotation;
    public float depth, reset;
    public int cliff;
}
