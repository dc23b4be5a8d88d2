/*
 * Pairs a pooled prefab instance with a count and gives its absolute axis distance from origin
 * plus offset; CountedPool pairs an ObjectPool with a count.
 */
using UnityEngine;
using UnityEngine.Pool;

public struct PoolInstance
{
    public GameObject prefab;
    public GameObject instance;
    public int count;

    public float DistanceX(float origin, float x)
    {
        return Mathf.Abs(instance.transform.position.x - origin - x);
    }
    public float DistanceY(float origin, float y)
    {
        return Mathf.Abs(instance.transform.position.y - origin - y);
    }
}
public class CountedPool
{
    public ObjectPool<GameObject> pool;
    public int count;
}
