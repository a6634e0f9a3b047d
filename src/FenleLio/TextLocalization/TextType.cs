namespace FenleLio.TextLocalization {
	/// <summary>
	/// Which string table an id is looked up in. Serialized on TextLocalizer, so None stays 0.
	/// </summary>
	public enum TextType {
		None = 0,
		SwipeFighters = 1,
		Hints = 2
	}
}
