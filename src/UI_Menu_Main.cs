/*
 * Main menu panel. SetupPanel only logs an error when it receives another panel's setup type. The
 * buttons open the settings panel or start play by opening the game's main panel.
 */
using FenleLio.UI;
using UnityEngine;

public class UI_Menu_Main : UI_PanelBase
{
	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	public override void SetupPanel(PanelSetupBase panelData)
	{
		PanelSetup panelSetup = panelData as PanelSetup;
		if (panelSetup == null)
		{
			UnityEngine.Debug.LogError("Trying to setup panel with incorrect PanelSetup");
		}
	}

	public override void OnShowStarted()
	{
	}

	public override void OnShowComplete()
	{
	}

	public override void OnHideStarted()
	{
	}

	public override void OnHideComplete()
	{
	}

	public void ClickedPlay()
	{
		// The shop and hero panels are closed before the game's main panel is forced open.
		CanvasController.ClosePanel(Panels.Game.Shop);
		CanvasController.ClosePanel(Panels.Game.Hero);
		CanvasController.ForceOpenPanel(Panels.Game.Main, null, true);
	}

	public void ClickedSettings()
	{
		CanvasController.OpenPanel(Panels.Menu.Settings);
	}
}
