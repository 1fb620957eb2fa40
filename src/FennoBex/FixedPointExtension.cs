/*
 * Converts fixed-point vectors to Unity float vectors and between 2D and 3D fixed forms. The 2D y
 * maps onto the 3D z axis, so a 2D vector lies on the XZ plane. Going to 3D sets y to zero, and
 * going back to 2D drops y.
 */
using UnityEngine;
using SynoRel.primitives;

namespace FennoBex
{
    public static class FixedPointExtension
    {
        public static Vector2 toVector2(this Vector2Fixed vector2f) {
            return new Vector2(vector2f.x.toFloat(), vector2f.y.toFloat());
        }
        public static Vector3 toVector3XZ(this Vector2Fixed vector2f) {
            return new Vector3(vector2f.x.toFloat(), 0f, vector2f.y.toFloat());
        }
        public static Vector3 toVector3(this Vector3Fixed vector3f) {
            return new Vector3(vector3f.x.toFloat(), vector3f.y.toFloat(), vector3f.z.toFloat());
        }
        public static Vector3Fixed toVector3FixedXZ(this Vector2Fixed vector2f) {
            return new Vector3Fixed(vector2f.x, FixedPoint.Zero, vector2f.y);
        }
        public static Vector2Fixed toVector2FixedXZ(this Vector3Fixed vector3f) {
            return new Vector2Fixed(vector3f.x, vector3f.z);
        }
    }
}
