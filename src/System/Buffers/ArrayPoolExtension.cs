/*
 * Returns a non-null array to the shared ArrayPool, cleared by default.
 */
namespace System.Buffers {
	public static class ArrayPoolExtension {
		public static void Recycle<T>(this T[] arr, bool clearArray = true) {
			if (arr != null) {
				ArrayPool<T>.Shared.Return(arr, clearArray);
			}
		}
	}
}
