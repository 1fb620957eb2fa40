/*
 * Holds one value of type T, read by property, replaced through setValue.
 */
namespace SynoRel.datastructure {

public interface IVariable<T> {
	T getValue { get; }
	void setValue(T newValue);
}
}
