/*
 * A 3D fixed-point vector with readonly components and a magnitude that is computed lazily and
 * then cached. Arithmetic works per component with FixedPoint scalars. Equality is defined once in
 * operator != and reused by == and Equals.
 */
using System;

namespace SynoRel.primitives
{
    public struct Vector3Fixed: IVectorFixed<Vector3Fixed>, IEquatable<Vector3Fixed>
    {
        public readonly FixedPoint x;
        public readonly FixedPoint y;
        public readonly FixedPoint z;
        /// <summary>
        /// Stays null until magnitude is first read, and cannot go stale because the components are
        /// readonly.
        /// </summary>
        private FixedPoint? _magnitude;

        public static Vector3Fixed One = new Vector3Fixed(FixedPoint.One, FixedPoint.One, FixedPoint.One);
        public static Vector3Fixed Zero = new Vector3Fixed(FixedPoint.Zero, FixedPoint.Zero, FixedPoint.Zero);

        public Vector3Fixed(FixedPoint x, FixedPoint y, FixedPoint z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            _magnitude = null;
        }
        public static Vector3Fixed Create(FixedPoint x, FixedPoint y, FixedPoint z)
        {
            return new Vector3Fixed(x, y, z);
        }
        public static Vector3Fixed Create(double x, double y, double z)
        {
            return new Vector3Fixed((FixedPoint)x, (FixedPoint)y, (FixedPoint)z);
        }

        public FixedPoint magnitude
        {
            get
            {
                if (_magnitude == null)
                {
                    // For (1, 2, 2) the sum is 9 and the magnitude is 3.
                    FixedPoint mag = (x * x) + (y * y) + (z * z);
                    _magnitude = FixedPoint.Sqrt(mag);
                }
                return _magnitude.Value;
            }
        }

        public Vector3Fixed Add(Vector3Fixed other)
        {
            return this + other;
        }

        public Vector3Fixed Multiply(FixedPoint mult)
        {
            return this * mult;
        }

        public static Vector3Fixed operator +(Vector3Fixed v1, Vector3Fixed v2)
        {
            return new Vector3Fixed(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
        }

        public static Vector3Fixed operator -(Vector3Fixed v1, Vector3Fixed v2)
        {
            return new Vector3Fixed(v1.x - v2.x, v1.y - v2.y, v1.z - v2.z);
        }

        public static Vector3Fixed operator *(Vector3Fixed v1, FixedPoint fp)
        {
            return new Vector3Fixed(v1.x * fp, v1.y * fp, v1.z * fp);
        }

        public static Vector3Fixed operator /(Vector3Fixed v1, FixedPoint fp)
        {
            return new Vector3Fixed(v1.x / fp, v1.y / fp, v1.z / fp);
        }

        /// <summary>
        /// == and Equals both route through this operator, so changing the comparison here changes
        /// all three.
        /// </summary>
        public static bool operator !=(Vector3Fixed v1, Vector3Fixed v2) {
            return v1.x != v2.x || v1.y != v2.y || v1.z != v2.z;
        }

        public static bool operator ==(Vector3Fixed v1, Vector3Fixed v2) {
            return !(v1 != v2);
        }

        public bool Equals(Vector3Fixed other) {
            return this == other;
        }
    }
}
