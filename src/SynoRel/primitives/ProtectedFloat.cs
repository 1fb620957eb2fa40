/*
 * Keeps a float as its BitConverter bytes with 0 swapped with 2 and 1 swapped with 3. unMix undoes
 * that swap into a reused buffer before converting back. A new instance reads as 0 because both
 * arrays start zeroed.
 */
using System;

namespace SynoRel.primitives
{
    public class ProtectedFloat
    {
        private byte[] bytes;
        private byte[] tempArr;

        public ProtectedFloat()
        {
            bytes = new byte[4];
            tempArr = new byte[4];
        }

        public float value
        {
            get { return unMix(); }
            set { mix(value); }
        }

        private void mix(float value)
        {
            bytes = BitConverter.GetBytes(value);
            byte tmp = bytes[3];
            bytes[3] = bytes[1];
            bytes[1] = tmp;

            tmp = bytes[2];
            bytes[2] = bytes[0];
            bytes[0] = tmp;
        }

        private float unMix()
        {
            tempArr[0] = bytes[2];
            tempArr[1] = bytes[3];
            tempArr[2] = bytes[0];
            tempArr[3] = bytes[1];
            return BitConverter.ToSingle(tempArr, 0);
        }
    }
}
