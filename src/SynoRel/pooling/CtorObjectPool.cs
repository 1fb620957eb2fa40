/*
 * Pools objects made by new T(). Each one is cleared on deactivation and again on pool disposal,
 * and activation does nothing.
 */
namespace SynoRel.pooling
{
    public class CtorObjectPool<T> : ObjectPool<T> where T : class, IPoolObject, new()
    {
        public CtorObjectPool() :  this(0) { }
        public CtorObjectPool(int initSize) : base(
            () => new T(),
            (t) => t.clear(),
            (t) => { },
            (t) => t.clear(),
            initSize)
        {
        }
    }
}
