/*
 * Shows a panel telling the player an update is required. Setup only checks the type of the panel
 * data, and the update button opens the app's store page.
 */
using FenleLio.UI;
using UnityEngine;

public class UI_Menu_UpdateNeeded : FenleLio.UI.UI_PanelBase
{
    public class PanelSetup : PanelSetupBase
    {
        public string data;

        public PanelSetup(string data)
        {
            this.data = data;
        }
    }

    private TypedLobby lobbyInfo;

    public override void SetupPanel(PanelSetupBase panelData)
    {
        var dataVal = panelData as PanelSetup;

        if (dataVal == null)
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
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

    public void ClickedUpdate()
    {
        // The store address is built from the app's own bundle identifier, so any build opens its
        // own listing.
        Application.OpenURL("market://details?id=" + UnityEngine.Application.bundleIdentifier);
    }
}
