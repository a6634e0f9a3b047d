namespace FenleLio.UI {
	/// <summary>
	/// The panel layers, bottom to top: CanvasController makes one parent per value in this order,
	/// and a later value draws over (and counts as "above") an earlier one.
	/// </summary>
	public enum PanelType {
		BackgroundUI,
		Window,
		ForegroundUI,
		Popup,
		Overlay,
		OverlayUI
	}
}
