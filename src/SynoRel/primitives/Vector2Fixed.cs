/*
 * A 2D fixed-point vector with readonly components and a magnitude that is computed lazily and
 * then cached. Arithmetic works per component with FixedPoint scalars, and equality compares only
 * x and y. CreateFromUnitAngle builds a direction from degrees, measured so that 0 points along
 * +y.
 */
using System;

namespace SynoRel.primitives
{
    public struct Vector2Fixed: IVectorFixed<Vector2Fixed>, IEquatable<Vector2Fixed>
    {
        public readonly FixedPoint x;
        public readonly FixedPoint y;
        /// <summary>
        /// Stays null until magnitude is first read. x and y are readonly, so the cached value
        /// cannot go stale.
        /// </summary>
        private FixedPoint? _magnitude;

        public static Vector2Fixed One = new Vector2Fixed(FixedPoint.One, FixedPoint.One);
        public static Vector2Fixed Zero = new Vector2Fixed(FixedPoint.Zero, FixedPoint.Zero);
        public static Vector2Fixed Forward = new Vector2Fixed(FixedPoint.Zero, FixedPoint.One);
        public static Vector2Fixed Right = new Vector2Fixed(FixedPoint.One, FixedPoint.Zero);
        

        public Vector2Fixed(FixedPoint x, FixedPoint y){
            this.x = x;
            this.y = y;
            _magnitude = null;
        }

        public static Vector2Fixed Create(FixedPoint x, FixedPoint y){
            return new Vector2Fixed(x, y);
        }
        public static Vector2Fixed Create(double x, double y) {
            return new Vector2Fixed((FixedPoint)x, (FixedPoint)y);
        }

        /// <summary>
        /// The angle is in degrees, and 0 gives Forward (0, 1). The quadrant is the whole part of
        /// angle / 90, so 360 and above, or -90 and below, matches no case and returns Zero.
        /// </summary>
        public static Vector2Fixed CreateFromUnitAngle(double angle){

            // C# % keeps the dividend's sign, so -45 gives quadrant 0 and a remainder of -45. 135
            // gives quadrant 1 with a remainder of 45, so x = cos and y = sin.Inverse of that
            // angle.
            int quadrant = (int) (angle / 90);
            // Only the angle within its quadrant is converted. The quadrant switch below picks
            // which of sin and cos go to x and y.
            FixedPoint convertAngle = ((FixedPoint)(angle % 90)) * FixedPoint.PIOver180F;

            FixedPoint cos = FixedPoint.Cos(convertAngle);
            FixedPoint sin = FixedPoint.Sin(convertAngle);

            FixedPoint x = FixedPoint.Zero;
            FixedPoint y = FixedPoint.Zero;
            switch (quadrant){
                case 0:
                    x = sin;
                    y = cos;
                    break;
                case 1:
                    x = cos;
                    y = sin.Inverse;
                    break;
                case 2:
                    x = sin.Inverse;
                    y = cos.Inverse;
                    break;
                case 3:
                    x = cos.Inverse;
                    y = sin;
                    break;
            }
            return new Vector2Fixed(x, y);
        }

        public FixedPoint magnitude
        {
            get
            {
                if (_magnitude == null)
                {
                    // For (3, 4) the sum is 25 and the magnitude is 5.
                    FixedPoint mag = (x*x) + (y*y);
                    _magnitude = FixedPoint.Sqrt(mag);
                }
                return _magnitude.Value;
            }
        }

        public Vector2Fixed Add(Vector2Fixed other){
            return this + other;
        }

        public Vector2Fixed Multiply(FixedPoint mult){
            return this * mult;
        }

        public static Vector2Fixed operator+(Vector2Fixed v1, Vector2Fixed v2){
            return new Vector2Fixed(v1.x + v2.x, v1.y + v2.y);
        }

        public static Vector2Fixed operator-(Vector2Fixed v1, Vector2Fixed v2){
            return new Vector2Fixed(v1.x - v2.x, v1.y - v2.y);
        }

        public static Vector2Fixed operator*(Vector2Fixed v1, FixedPoint fp){
            return new Vector2Fixed(v1.x * fp, v1.y * fp);
        }

        public static Vector2Fixed operator/(Vector2Fixed v1, FixedPoint fp){
            return new Vector2Fixed(v1.x / fp, v1.y / fp);
        }

        /// <summary>
        /// The cached magnitude is ignored, so two vectors with the same components are equal
        /// whether or not either has computed it.
        /// </summary>
        public static bool operator ==(Vector2Fixed v1, Vector2Fixed v2) {
            return v1.Equals(v2);
        }

        public static bool operator !=(Vector2Fixed v1, Vector2Fixed v2) {
            return !v1.Equals(v2);
        }

        public bool Equals(Vector2Fixed other) {
            return x == other.x && y == other.y;
        }
    }
}
