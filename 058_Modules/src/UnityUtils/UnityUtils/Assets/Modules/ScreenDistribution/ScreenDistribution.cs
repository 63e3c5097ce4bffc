/*
 * Spreads objects horizontally across a camera's viewport while keeping each object's viewport y
 * and depth. The Transform overload places pivots at equal viewport steps and ignores object size.
 * The Collider overload reads each collider's world bounds and projects the eight corners of each
 * box to viewport space to get its horizontal span. It then moves the objects left to right in
 * array order, so that the gaps between neighbours and to both screen edges are equal. Both public
 * overloads fall back from the given camera to Camera.main and then to Camera.current, and if none
 * exists they log an error and move nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Unity.ScreenDistribution
{
    /// <summary>
    /// <para>Utility methods for distributing an array of transforms or colliders evenly on screen.
    /// Useful for random evening placement of user interfaces or 3D level design.</para>
    /// </summary>
    public static class ScreenDistribution
    {
        /// <summary>
        /// Horizontal viewport span of one object. The min and max points are the projected corners
        /// with the smallest and largest x, so Width is the on-screen width in viewport units,
        /// where 0 to 1 spans the screen.
        /// </summary>
        private struct ViewPortObject
        {
            public Vector3 viewPortMinimumPoint;
            public Vector3 viewPortMaximumPoint;
            public Vector3 worldBoundsCenter;
            public Transform transform;

            public float Width { get { return viewPortMaximumPoint.x - viewPortMinimumPoint.x; } }
        }
        /// <summary>
        /// Pairs the transform that will be moved with the world bounds used to measure it.
        /// </summary>
        private struct WorldObject
        {
            public Transform transform;
            public Bounds bounds;
        }

        public static void DistributeEvenlyOnScreen(Transform[] transforms, Camera camera = null)
        {
            if (transforms == null)
                throw new ArgumentNullException("transforms");
            if (camera == null)
            {
                camera = Camera.main;
                if (camera == null)
                {
                    camera = Camera.current;
                    if (camera == null)
                    {
                        Debug.LogError("Could not distribute transforms on screen - no camera found to retrieve screen from.");
                        return;
                    }
                }
            }
            // Splits the viewport into Length + 1 equal gaps. With 3 transforms, step is 0.25 and
            // the pivots land at x = 0.25, 0.5 and 0.75. An empty array gives step 1, and the loop
            // never runs.
            float step = 1.0f / (transforms.Length + 1);
            for (int i = 0; i < transforms.Length; i++)
            {
                Transform t = transforms[i];
                Vector3 worldPosition = t.position;
                Vector3 viewPortPosition = camera.WorldToViewportPoint(worldPosition);
                // Keeping the viewport z keeps the pivot at the same distance from the camera, so
                // only the horizontal screen position changes.
                Vector3 desiredViewPortPosition = new Vector3(step * (i + 1), viewPortPosition.y, viewPortPosition.z);
                Vector3 desiredWorldPosition = camera.ViewportToWorldPoint(desiredViewPortPosition);
                t.position = desiredWorldPosition;
            }
        }
        public static void DistributeEvenlyOnScreen(Collider[] colliders, Camera camera = null)
        {
            if (colliders == null)
                throw new ArgumentNullException("colliders");
            if (camera == null)
            {
                camera = Camera.main;
                if (camera == null)
                {
                    camera = Camera.current;
                    if (camera == null)
                    {
                        Debug.LogError("Could not distribute transforms on screen - no camera found to retrieve screen from.");
                        return;
                    }
                }
            }
            WorldObject[] worldObjects = new WorldObject[colliders.Length];
            for (int i = 0; i < worldObjects.Length; i++)
            {
                worldObjects[i].transform = colliders[i].transform;
                worldObjects[i].bounds = colliders[i].bounds;
                // When the collider's world scale is zero, its bounds have no size. Each transform
                // in the chain with a zero local scale is briefly moved to overridePosition and
                // given unit scale, and the collider's bounds size is read at that moment. The
                // original scale and position are then restored. Only the size is replaced; the
                // stored center is the one read before this step.
                if (colliders[i].transform.lossyScale == Vector3.zero)
                {
                    List<Transform> transformPriority = new List<Transform>(colliders[i].GetComponentsInParent<Transform>());
                    transformPriority.Add(colliders[i].transform);
                    for (int p = 0; p < transformPriority.Count; p++)
                    {
                        if (transformPriority[p].localScale == Vector3.zero)
                        {
                            Vector3 overridePosition = camera.ViewportToWorldPoint(new Vector3(-1, -1, -1));
                            Vector3 originalPosition = transformPriority[p].position;
                            Vector3 originalScale = transformPriority[p].localScale;
                            transformPriority[p].position = overridePosition;
                            transformPriority[p].localScale = Vector3.one;
                            worldObjects[i].bounds.size = colliders[i].bounds.size;
                            transformPriority[p].transform.localScale = originalScale;
                            transformPriority[p].transform.position = originalPosition;
                        }
                    }
                }
                else
                    worldObjects[i].bounds = colliders[i].bounds;
            }
            // All objects are measured before any of them moves, so every span comes from the
            // current positions.
            DistributeEvenlyOnScreen(CalculateViewPortCoordinates(worldObjects, camera), camera);
        }
        private static List<ViewPortObject> CalculateViewPortCoordinates(WorldObject[] worldObjects, Camera camera)
        {
            List<ViewPortObject> viewPortObjects = new List<ViewPortObject>(worldObjects.Length);
            for (int i = 0; i < worldObjects.Length; i++)
            {
                Bounds worldBounds = worldObjects[i].bounds;
                Vector3 center = worldBounds.center;
                Vector3 extents = worldBounds.extents;

                float minX = center.x - extents.x;
                float maxX = center.x + extents.x;
                float minY = center.y - extents.y;
                float maxY = center.y + extents.y;
                float minZ = center.z - extents.z;
                float maxZ = center.z + extents.z;

                Vector3 point0 = new Vector3(minX, minY, minZ);
                Vector3 point1 = new Vector3(minX, minY, maxZ);
                Vector3 point2 = new Vector3(minX, maxY, minZ);
                Vector3 point3 = new Vector3(minX, maxY, maxZ);
                Vector3 point4 = new Vector3(maxX, minY, minZ);
                Vector3 point5 = new Vector3(maxX, minY, maxZ);
                Vector3 point6 = new Vector3(maxX, maxY, minZ);
                Vector3 point7 = new Vector3(maxX, maxY, maxZ);

                List<Vector3> screenPointList = new List<Vector3>();
                screenPointList.Add(camera.WorldToViewportPoint(point0));
                screenPointList.Add(camera.WorldToViewportPoint(point1));
                screenPointList.Add(camera.WorldToViewportPoint(point2));
                screenPointList.Add(camera.WorldToViewportPoint(point3));
                screenPointList.Add(camera.WorldToViewportPoint(point4));
                screenPointList.Add(camera.WorldToViewportPoint(point5));
                screenPointList.Add(camera.WorldToViewportPoint(point6));
                screenPointList.Add(camera.WorldToViewportPoint(point7));

                // Only x is compared. The min and max points are whole corner vectors, but only
                // their x values are used, through Width. For example, corners projecting to x
                // between 0.2 and 0.35 give a Width of 0.15.
                Vector3 minScreenPoint = screenPointList[0];
                Vector3 maxScreenPoint = screenPointList[0];
                for (int n = 0; n < screenPointList.Count; n++)
                {
                    if (screenPointList[n].x < minScreenPoint.x)
                        minScreenPoint = screenPointList[n];
                    if (screenPointList[n].x > maxScreenPoint.x)
                        maxScreenPoint = screenPointList[n];
                }
                viewPortObjects.Add(new ViewPortObject { viewPortMinimumPoint = minScreenPoint, viewPortMaximumPoint = maxScreenPoint, worldBoundsCenter = worldBounds.center, transform = worldObjects[i].transform });
            }
            return viewPortObjects;
        }
        private static void DistributeEvenlyOnScreen(List<ViewPortObject> viewPortObjects, Camera camera)
        {
            float combinedWidth = 0;
            for (int i = 0; i < viewPortObjects.Count; i++)
                combinedWidth += viewPortObjects[i].Width;
            // Spreads the leftover screen width evenly over Count + 1 gaps. With widths 0.2 and
            // 0.3, delta is 0.5 / 3 ≈ 0.167. The left edges fall at 0.167 and 0.533, and 0.167 is
            // left before the right edge. If the widths add up to more than 1, delta is negative
            // and neighbours overlap. An empty list moves nothing.
            float delta = (1f - combinedWidth) / (viewPortObjects.Count + 1);
            float width = 0;
            for (int i = 0; i < viewPortObjects.Count; i++)
            {
                width += delta;
                ViewPortObject viewPortObject = viewPortObjects[i];
                // The projected bounds center supplies the viewport y and depth to keep. The new x
                // puts the center half a width past the running left edge.
                Vector3 screenPoint = camera.WorldToViewportPoint(viewPortObject.worldBoundsCenter);
                float newScreenPositionX = width + viewPortObject.Width * 0.5f;
                Vector3 newScreenPoint = new Vector3(newScreenPositionX, screenPoint.y, screenPoint.z);
                // The transform is shifted by the world offset from the old bounds center to the
                // target point. This places the collider's bounds, not the pivot, at the target,
                // whatever the pivot's offset from the bounds.
                Vector3 newWorldPoint = camera.ViewportToWorldPoint(newScreenPoint) - viewPortObject.worldBoundsCenter;
                viewPortObject.transform.position += newWorldPoint;
                // Advances the running left edge past this object, so the next object starts one
                // delta after it.
                width += viewPortObject.Width;
            }
        }
    }
}
