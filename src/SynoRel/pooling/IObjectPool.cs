namespace SynoRel.pooling {

public interface IObjectPool<T> {
	void push(T obj);
	T pop();
}

/// <summary>
/// A pooled object, cleared when it goes back to its pool.
/// </summary>
public interface IPoolObject {
	void clear();
}

/// <summary>
/// A pooled object that knows whether it is in its pool.
/// </summary>
public interface IMonitoredPoolObject {
	bool inPool { get; set; }
	void clear();
}
}
