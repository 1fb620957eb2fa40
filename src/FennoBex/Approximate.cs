/*
 * Gives cheap float estimates of a square root and of a 3D vector's length. Both square roots
 * reinterpret the float's IEEE 754 bits as an int through an overlapping-field struct, while the
 * magnitude uses only comparisons and a weighted sum.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

namespace FennoBex{

	public class Approximate 
    {

        public const float alpha = 0.947543F;
        public const float beta = 0.392485F;

        //for integer, see:
        //	http://en.wikipedia.org/wiki/Fast_inverse_square_root

        public Approximate()
        { //default constructor

        }


        /// <summary>
        /// Halving the biased exponent in the int view approximates the root. For z = 4 the bits go
        /// 0x40800000, 0x40000000, 0x20000000 and then 0x40000000, which reads back as 2.0.
        /// </summary>
        public static float Sqrt(float z) {
            if (z == 0) return 0;
            FloatIntUnion u;

            // Definite assignment needs tmp set before it is read. Writing f next then overwrites
            // the same four bytes.
            u.tmp = 0;
            u.f = z;
            u.tmp -= 1 << 23; /* Subtract 2^m. */
            u.tmp >>= 1; /* Divide by 2. */
            u.tmp += 1 << 29; /* Add ((b + 1) / 2) * 2^m. */

            return u.f;
        }

        [StructLayout(LayoutKind.Explicit)]
        private struct FloatIntUnion
        {
            [FieldOffset(0)]
            public float f;

            [FieldOffset(0)]
            public int tmp;
        }


        /// <summary>
        /// 牛頓法
        /// </summary>
        /// <param name="z"></param>
        /// <returns></returns>
        public static float Sqrt2(float z) {

            if (z == 0) return 0;
            FloatIntUnion u;

            u.tmp = 0;
            float xhalf = 0.5f * z;
            u.f = z;
            u.tmp = 0x5f375a86 - (u.tmp >> 1);  // gives initial guess y0
            u.f = u.f * (1.5f - xhalf * u.f * u.f); // Newton step, repeating increases accuracy	
            // Multiplying the refined 1/sqrt(z) estimate by z gives sqrt(z).
            return u.f * z;
        }


        public static float ApproxMagnitude(Vector3 vec) {
            float x = Math.Abs(vec.x);
            float y = Math.Abs(vec.y);
            float z = Math.Abs(vec.z);

            float maxValue = Math.Max(x, Math.Max(y, z));
            // This holds the sum of the two smaller components. For (3, 4, 0) the result is
            // 0.947543 * 4 + 0.392485 * 3, about 4.968.
            float midValue = x + y + z - maxValue;
            return alpha * maxValue + beta * midValue;
        }

      
    }//end Approximate
}
