using System;
using System.Linq;
using SynoRel.concurrent;

namespace SynoRel {

public static class SynoRelExtension {
	// null-safe invokes.
	public static void dispatch(this Action action) {
		if (action != null) action();
	}

	public static void dispatch<T>(this Action<T> action, T arg) {
		if (action != null) action(arg);
	}

	public static void dispatch(this Procedure procedure) {
		if (procedure != null) procedure();
	}

	/// <summary>
	/// The values of an enum type, in declaration order.
	/// </summary>
	public static T[] getValuesAs<T>(this Type enumType) {
		return Enum.GetValues(enumType).Cast<T>().ToArray();
	}

	/// <summary>
	/// Replaces only the first occurrence; an empty oldValue leaves the string as it is.
	/// </summary>
	public static string ReplaceFirst(this string text, string oldValue, string newValue) {
		int idx = string.IsNullOrEmpty(oldValue) ? -1 : text.IndexOf(oldValue, StringComparison.Ordinal);
		if (idx < 0) return text;
		return text.Substring(0, idx) + newValue + text.Substring(idx + oldValue.Length);
	}
}
}
