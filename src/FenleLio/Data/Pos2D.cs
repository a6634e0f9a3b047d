/*
 * A serializable pair of integers, x and y, set together by the constructor.
 */
using System;

namespace FenleLio.Data {
	[Serializable]
	public struct Pos2D {
		public int x;
		public int y;

		public Pos2D(int x, int y) {
			this.x = x;
			this.y = y;
		}
	}
}
