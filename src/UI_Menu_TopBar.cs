using UnityEngine;
using UnityEngine.UI;
using FenleLio.UI;

/// <summary>
/// Top bar whose shop button leaves the current panels and opens the shop.
/// </summary>
public class UI_Menu_TopBar : UI_PanelBase
{
	public class PanelSetup : UI_PanelBase.PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	// Setup Panel with incoming data, called after panel is created via Show on CanvasController
	public override void SetupPanel(UI_PanelBase.PanelSetupBase panelData)
	{
		PanelSetup castedPanelData = panelData as PanelSetup;
		if (castedPanelData == null)
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
	}

	// Called by AnimationController on panel show start
	public override void OnShowStarted()
	{
	 
	}

	// Called by AnimationController on panel show complete
	public override void OnShowComplete()
	{

	}

	// Called by AnimationController on panel hide start
	public override void OnHideStarted()
	{
		
	}

	// Called by AnimationController on panel hide complete
	public override void OnHideComplete()
	{						
        
	}

    public void GoToShop()
    {
        bool isTutorial = GameData.GetInstance().playerData.IsShowingTutorial;

        // Shop navigation is blocked while the tutorial is showing.
        if (isTutorial)
        {
            return;
        }

        if (CanvasController.Instance.IsPanelActive<UI_Menu_TopBar>())
        {
            CanvasController.ClosePanel(Panels.Menu.TopBar, onClosedPanel: null);
        }

		// The shop opens only after the non-UI panels have hidden, and is skipped if the shop
		// panel is already active.
		CanvasController.CloseAllNonUIPanels(onClosedPanel: () =>
		{
			if (!CanvasController.Instance.IsPanelActive<UI_Game_Shop>())
			{
				UI_Game_Main uiGameMain = CanvasController.GetPanel<UI_Game_Main>();

				uiGameMain.ShowShop();
			}
		});
    }

    public void Update()
    {
        
    }
}
