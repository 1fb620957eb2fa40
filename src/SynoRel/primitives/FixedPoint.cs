/*
 * Numbers are kept as a long scaled by 2^32, so 1.5 has raw 6442450944. Doubles enter only through
 * the explicit conversion, which builds the constants. Addition works on raw directly, while
 * multiplication and division widen to Int128 to keep the scale. Sin builds on multiplication, and
 * Cos on Sin.
 */
using System;

namespace SynoRel.primitives
{
    /// <summary>
    /// Deterministic fixed-point number: a 64-bit raw value with 32 fraction bits. Every operation,
    /// Sqrt, Sin and Cos included, is integer arithmetic on the raw value.
    /// </summary>
    public struct FixedPoint : IEquatable<FixedPoint>
    {
        private const int FractionBits = 32;
        private const long OneRaw = 1L << FractionBits;

        private readonly long raw;

        private FixedPoint(long raw)
        {
            this.raw = raw;
        }

        public static readonly FixedPoint One = new FixedPoint(OneRaw);
        public static readonly FixedPoint Zero = new FixedPoint(0);
        private static readonly FixedPoint PI = (FixedPoint)Math.PI;
        public static readonly FixedPoint PIOver180F = (FixedPoint)(Math.PI / 180);
        private static readonly FixedPoint HalfPI = (FixedPoint)(Math.PI / 2);
        private static readonly FixedPoint TwoPI = (FixedPoint)(Math.PI * 2);

        /// <summary>
        /// Rounds with Math.Round's default to-even midpoint rule; 0.25 becomes raw 1073741824.
        /// </summary>
        public static explicit operator FixedPoint(double value)
        {
            return new FixedPoint((long)Math.Round(value * OneRaw));
        }

        /// <summary>
        /// Narrowing to float keeps only about 24 significant bits.
        /// </summary>
        public float toFloat()
        {
            return (float)((double)raw / OneRaw);
        }

        /// <summary>
        /// The negated value.
        /// </summary>
        public FixedPoint Inverse
        {
            get { return new FixedPoint(-raw); }
        }

        public static FixedPoint operator +(FixedPoint a, FixedPoint b)
        {
            return new FixedPoint(a.raw + b.raw);
        }

        public static FixedPoint operator -(FixedPoint a, FixedPoint b)
        {
            return new FixedPoint(a.raw - b.raw);
        }

        public static FixedPoint operator *(FixedPoint a, FixedPoint b)
        {
            // The 128-bit product has 64 fraction bits, and shifting by 32 restores the scale: 1.5
            // * 2 gives 3 * 2^64 >> 32, the raw of 3.
            return new FixedPoint((long)(((Int128)a.raw * b.raw) >> FractionBits));
        }

        public static FixedPoint operator /(FixedPoint a, FixedPoint b)
        {
            // Shifting the dividend first keeps the quotient's fraction: 3 / 2 gives 3 * 2^64 /
            // 2^33, the raw of 1.5; a zero divisor throws.
            return new FixedPoint((long)(((Int128)a.raw << FractionBits) / b.raw));
        }

        public static bool operator ==(FixedPoint a, FixedPoint b)
        {
            return a.raw == b.raw;
        }

        public static bool operator !=(FixedPoint a, FixedPoint b)
        {
            return a.raw != b.raw;
        }

        public bool Equals(FixedPoint other)
        {
            return raw == other.raw;
        }

        public override bool Equals(object obj)
        {
            return obj is FixedPoint && Equals((FixedPoint)obj);
        }

        public override int GetHashCode()
        {
            return raw.GetHashCode();
        }

        public override string ToString()
        {
            return toFloat().ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Integer square root of the raw value shifted by the fraction bits; zero for values not
        /// above zero.
        /// </summary>
        public static FixedPoint Sqrt(FixedPoint value)
        {
            if (value.raw <= 0) return Zero;
            // The extra 32-bit shift puts the integer root on the same scale: for 4, n = 2^66 and
            // its root 2^33 is the raw of 2.
            UInt128 n = (UInt128)(ulong)value.raw << FractionBits;
            UInt128 result = 0;
            UInt128 bit = (UInt128)1 << 126;
            while (bit > n) bit >>= 2;
            // Each pass settles one bit of the root, with n holding the remainder.
            while (bit != 0)
            {
                if (n >= result + bit)
                {
                    n -= result + bit;
                    result = (result >> 1) + bit;
                }
                else
                {
                    result >>= 1;
                }
                bit >>= 2;
            }
            return new FixedPoint((long)result);
        }

        /// <summary>
        /// Radians. The angle is brought into [-PI/2, PI/2], then a Taylor series is summed.
        /// </summary>
        public static FixedPoint Sin(FixedPoint angle)
        {
            // The remainder keeps the dividend's sign, so x lies in (-2PI, 2PI) until it is folded
            // into [-PI, PI].
            long x = angle.raw % TwoPI.raw;
            if (x > PI.raw) x -= TwoPI.raw;
            if (x < -PI.raw) x += TwoPI.raw;
            // sin(PI - x) equals sin(x); for example -4 folds to about 2.283, then mirrors to
            // about 0.858, both with sine about 0.757.
            if (x > HalfPI.raw) x = PI.raw - x;
            if (x < -HalfPI.raw) x = -PI.raw - x;

            FixedPoint v = new FixedPoint(x);
            FixedPoint v2 = v * v;
            FixedPoint term = v;
            FixedPoint sum = v;
            // Terms run up to x^17/17!, about 6e-12 at PI/2, which is under one raw step of 2^-32.
            for (int i = 1; i <= 8; i++)
            {
                // term(n) = -term(n-1) * x^2 / ((2n) * (2n + 1))
                term = new FixedPoint(-(term * v2).raw / ((2 * i) * (2 * i + 1)));
                sum = sum + term;
            }
            return sum;
        }

        public static FixedPoint Cos(FixedPoint angle)
        {
            // Uses cos(x) = sin(x + PI/2).
            return Sin(angle + HalfPI);
        }
    }
}
