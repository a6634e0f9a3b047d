// Stand-in for UnityEngine.RectTransformUtility: screen point <-> rect conversions, for overlay and camera canvases.
namespace UnityEngine
{
    /// <summary>Screen/world/rect conversions. A null camera means a screen-space overlay canvas (world = screen pixels).</summary>
    public static class RectTransformUtility
    {
        /// <summary>Where the ray through the screen point meets the rect's plane.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector2.zero;
            Vector3 origin, dir;
            if (cam == null)
            {
                origin = new Vector3(screenPoint.x, screenPoint.y, -100f);
                dir = new Vector3(0f, 0f, 1f);
            }
            else
            {
                cam.ScreenRay(screenPoint, out origin, out dir);
            }
            Vector3 normal = rect.rotation * new Vector3(0f, 0f, -1f);
            float denom = Vector3.Dot(dir, normal);
            if (Mathf.Abs(denom) < 1e-6f) return false;
            // When the rect's plane lies behind the ray's origin, t comes out negative and this
            // stub still returns the point behind with true; Unity answers false in that case.
            float t = Vector3.Dot(rect.position - origin, normal) / denom;
            worldPoint = origin + dir * t;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local) && rect.rect.Contains(local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            return cam.WorldToScreenPoint(worldPoint);
        }
    }

}
