// Stand-in for the Unity engine (not Unity's code): Camera (a perspective view, nothing drawn), Gizmos, NavMeshObstacle.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in FindObjectsByType<Camera>(FindObjectsSortMode.None))
                    if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
                return null;
            }
        }

        private float TanHalf => MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
        private float Aspect => Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;

        // From the near plane through the screen point (the centre looks along the camera's forward).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float x = Screen.width > 0 ? pos.x / Screen.width * 2f - 1f : 0f, y = Screen.height > 0 ? pos.y / Screen.height * 2f - 1f : 0f;
            Transform t = transform;
            Vector3 dir = (t.forward + t.right * (x * TanHalf * Aspect) + t.up * (y * TanHalf)).normalized;
            return new Ray(t.position + dir * nearClipPlane, dir);
        }
    }

    // Editor drawing: nothing is drawn here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.AI
{
    // Record-only: there is no navigation mesh to carve.
    public class NavMeshObstacle : Behaviour { }
}
