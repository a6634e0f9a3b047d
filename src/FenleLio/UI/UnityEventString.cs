/*
 * A concrete, serializable UnityEvent whose listeners receive one string.
 */
using System;
using UnityEngine.Events;

namespace FenleLio.UI {
	[Serializable]
	public class UnityEventString : UnityEvent<string> {
	}
}
