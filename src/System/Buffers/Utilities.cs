using System;

namespace System.Buffers
{
    /// <summary>Provides utility methods for selecting and sizing pool buckets.</summary>
    internal static class Utilities
    {
        /// <summary>Selects the index for the bucket used for renting and returning. This assumes a minimum size of 16.</summary>
        /// <param name="bufferSize">The requested buffer size.</param>
        /// <returns>The index of the selected bucket.</returns>
        internal static int SelectBucketIndex(int bufferSize)
        {
            // Buckets are 16 * 2^index
            // [16, 32, 64, 128, 256, 512, 1K, 2K, 4K, 8K, 16K, 32K, 64K, 128K, 256K, 512K, 1M, 2M, 4M, 8M, 16M, 32M, 64M, 128M, 256M, 512M, 1G, 2G]

            uint bufferSizeMinus16 = ((uint)bufferSize - 1) >> 4;

            // Returns the ceiling of log2(bufferSize / 16). For example, 16 gives 0, 17 gives 1
            // (32), and 33 and 64 both give 2 (64).
            int ret = 0;

            // This is a binary search on the bit width: halves of 16, 8, 4, 2 and 1 bits. The 0 or
            // 1 left over is added at the end.
            if (bufferSizeMinus16 > ushort.MaxValue)
            {
                bufferSizeMinus16 >>= 16;
                ret += 16;
            }
            if (bufferSizeMinus16 > byte.MaxValue)
            {
                bufferSizeMinus16 >>= 8;
                ret += 8;
            }
            if (bufferSizeMinus16 > 15)
            {
                bufferSizeMinus16 >>= 4;
                ret += 4;
            }
            if (bufferSizeMinus16 > 3)
            {
                bufferSizeMinus16 >>= 2;
                ret += 2;
            }
            if (bufferSizeMinus16 > 1)
            {
                bufferSizeMinus16 >>= 1;
                ret += 1;
            }

            // A bufferSize of 0 wraps to uint.MaxValue before the shift and yields index 28.
            return ret + (int)bufferSizeMinus16;
        }

        /// <summary>Gets the buffer size for an array in a particular bucket.</summary>
        /// <param name="binIndex">Index of the bucket.</param>
        /// <returns>The size of arrays handled by the bucket at the specified index.</returns>
        internal static int GetMaxSizeForBucket(int binIndex)
        {
            // Sizes stay positive only for indices 0 to 26; 16 << 26 is 1,073,741,824.
            int maxSize = 16 << binIndex;

            return maxSize;
        }
    }
}
