using System;
using UnityEngine;

/// <summary>
/// Jump particle effect settings.
/// </summary>
[Serializable]
public struct JumpEffect
{
    public ParticleSystem system;
    public Vector2Int count;
    public Vector2Int density;
    public bool attenuate;
}
