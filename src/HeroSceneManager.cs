/*
 * Prepares the hero scene. It closes the Shop and Main panels without checking whether they are
 * open, then force-opens the Hero panel.
 */
using FenleLio.Loading;
using FenleLio.Management;
using FenleLio.UI;
using UnityEngine;
using UnityEngine.UI;

public class HeroSceneManager : SceneManagerBase
{
    public override void InitializeScene()
    {
        CanvasController.ClosePanel(Panels.Game.Shop, null, false, false);
        CanvasController.ClosePanel(Panels.Game.Main, null, false, false);
        CanvasController.ForceOpenPanel(Panels.Game.Hero, null, true);
    }

    public override void EnteredScene()
    {
    }
}
