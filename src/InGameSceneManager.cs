/*
 * Opens the in-game main panel when the scene initializes, and starts the ambience for the arena
 * at the player's suggested level at half volume.
 */
using UnityEngine;
using FenleLio;
using FenleLio.UI;
using FenleLio.Management;
using FenleLio.Audio;

public class InGameSceneManager : SceneManagerBase {
    
    public override void InitializeScene() {
        FenleLio.UI.CanvasController.ForceOpenPanel(FenleLio.UI.Panels.InGame.Main, null, true);
        int at = GameData.GetInstance().playerData.SuggestedLevel;
        SoundManager.PlayAmbience(GameData.GetInstance().allArenas[at].arena.ArenaName, 0.5f);
    }

    public override void EnteredScene() {

    }
}
