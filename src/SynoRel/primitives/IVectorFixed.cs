/*
 * Vector contract: addition, scaling by a FixedPoint, and a fixed-point magnitude.
 */
namespace SynoRel.primitives
{
    public interface IVectorFixed<T>
    {
        T Add(T other);
        T Multiply(FixedPoint mult);
        FixedPoint magnitude { get; }
    }
}
