// Stand-in for the Unity engine's Quaternion value type: unit quaternions for rotations, with the
// constructors, products and Euler conversion that the game and the Transform stand-in use.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        /// <summary>
        /// Rotation of angle degrees around axis (right-handed about the axis as the engine draws
        /// it); a zero axis gives no rotation.
        /// </summary>
        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 unit = axis.normalized;
            if (unit.sqrMagnitude == 0f)
            {
                return identity;
            }
            double half = angle * Mathf.Deg2Rad * 0.5;
            float s = (float)Math.Sin(half);
            return new Quaternion(unit.x * s, unit.y * s, unit.z * s, (float)Math.Cos(half));
        }

        /// <summary>
        /// Rotates z degrees around the z axis, then x around the x axis, then y around the y axis.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1f, 0f, 0f)) * AngleAxis(z, Vector3.forward);
        }

        public static Quaternion Euler(Vector3 euler)
        {
            return Euler(euler.x, euler.y, euler.z);
        }

        /// <summary>
        /// The angles Euler would take to build this rotation, each in [0, 360).
        /// </summary>
        public Vector3 eulerAngles
        {
            get
            {
                // Rotation matrix terms for the y * x * z order.
                float m02 = 2f * (x * z + y * w);
                float m22 = 1f - 2f * (x * x + y * y);
                float m10 = 2f * (x * y + z * w);
                float m11 = 1f - 2f * (x * x + z * z);
                float m12 = 2f * (y * z - x * w);
                float sinX = Mathf.Clamp(-m12, -1f, 1f);
                float ex = (float)Math.Asin(sinX);
                float ey, ez;
                if (Math.Abs(sinX) < 0.9999f)
                {
                    ey = (float)Math.Atan2(m02, m22);
                    ez = (float)Math.Atan2(m10, m11);
                }
                else
                {
                    // Gimbal lock: y and z turn about the same axis, so all of it goes to y.
                    float m00 = 1f - 2f * (y * y + z * z);
                    float m20 = 2f * (x * z - y * w);
                    ey = (float)Math.Atan2(-m20, m00);
                    ez = 0f;
                }
                return new Vector3(WrapDegrees(ex), WrapDegrees(ey), WrapDegrees(ez));
            }
        }

        private static float WrapDegrees(float radians)
        {
            float degrees = radians * Mathf.Rad2Deg % 360f;
            if (degrees < 0f) degrees += 360f;
            // Folds -0 and a tiny negative angle that rounded up to 360 back to 0.
            return degrees >= 360f || degrees == 0f ? 0f : degrees;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Vector3 u = new Vector3(rotation.x, rotation.y, rotation.z);
            Vector3 t = 2f * Vector3.Cross(u, point);
            return point + rotation.w * t + Vector3.Cross(u, t);
        }
    }
}
