using UnityEngine.UI;
using FenleLio.TextLocalization;

namespace FenleLio.UI {
	/// <summary>
	/// A Button whose label is set by localisation id through its TextLocalizer.
	/// </summary>
	public class UI_Button : Button {
		public TextLocalizer textLocalizer;

		public void SetText(string id) {
			SetText(id, TextType.SwipeFighters);
		}

		public void SetText(string id, TextType textType) {
			textLocalizer.SetText(id, textType);
		}
	}
}
