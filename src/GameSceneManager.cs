/*
 * Prepares the main game scene. It closes the Shop and Hero panels only if they are active,
 * force-opens the Main panel and requests a rewarded video ad. Entering the scene does nothing
 * more.
 */
using FenleLio.Loading;
using FenleLio.Management;
using FenleLio.UI;

public class GameSceneManager : SceneManagerBase
{
    public override void InitializeScene()
    {
        if (CanvasController.Instance.IsPanelActive<UI_Game_Shop>())
        {
            CanvasController.ClosePanel(Panels.Game.Shop, null, false, false);
        }

        if (CanvasController.Instance.IsPanelActive<UI_Game_Hero>())
        {
            CanvasController.ClosePanel(Panels.Game.Hero, null, false, false);
        }

        CanvasController.ForceOpenPanel(Panels.Game.Main, null, true);

        FyberManager.RequestRewardedVideoAd();
    }

    public override void EnteredScene()
    {
    }
}
