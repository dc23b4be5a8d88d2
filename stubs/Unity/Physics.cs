// Stand-in for the Unity engine: colliders, raycasts, the camera, input and time.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        public Vector3 center;

        internal Vector3 Center => transform.position + center;
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest active sphere collider on the ray within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            return Engine.Raycast(ray, out hitInfo, maxDistance);
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The first active camera in the scene.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.Roots())
                {
                    Camera camera = go.activeInHierarchy ? go.GetComponentInChildren<Camera>() : null;
                    if (camera != null)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        /// <summary>Screen units are world units: a ray from (x, y, camera z) along +z.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, transform.position.z), Vector3.forward);
        }
    }

    public enum KeyCode
    {
        None,
        Space,
        Escape
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    /// <summary>Input for the current frame, set by the host through Engine and cleared after the frame.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static bool mouseUp;

        public static Vector3 mousePosition;

        public static int touchCount => touches.Count;

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }

        internal static void EndFrame()
        {
            keysDown.Clear();
            touches.Clear();
            mouseUp = false;
        }
    }

    /// <summary>Frames are stepped by the host at a fixed 1/60 s, not by the wall clock.</summary>
    public static class Time
    {
        public static float deltaTime => 1f / 60f;

        public static float smoothDeltaTime => 1f / 60f;
    }
}
