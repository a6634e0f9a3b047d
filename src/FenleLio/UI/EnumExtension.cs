using System;

namespace FenleLio.UI {
	public static class EnumExtension {
		/// <summary>
		/// Calls the action once for each value of the enum, in declaration order.
		/// </summary>
		public static void Foreach<T>(Action<T> action) {
			foreach(T value in Enum.GetValues(typeof(T))) {
				action(value);
			}
		}
	}
}
