using UnityEngine;
using UnityEngine.UI;
using FenleLio.UI;
using System;
using System.Collections.Generic;
using TMPro;

/// <summary>
/// Lets a new player take one of the first three heroes that the first arena unlocks.
/// </summary>
public class UI_Menu_StartingHero : UI_PanelBase
{
	public class PanelSetup : UI_PanelBase.PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

    private int selectedChampion = 0;

    public System.Action onHideDone = null;

    public List<TextMeshProUGUI> characterNames = new List<TextMeshProUGUI>();
    public List<Image> characterImages = new List<Image>();

    public List<TextMeshProUGUI> stats = new List<TextMeshProUGUI>();

    public List<GameObject> characterOutline = new List<GameObject>();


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
        var arena = GameData.GetInstance().allArenas[0].arena;
        // Limited to three entries and to the length of the unlock list. characterNames and
        // characterImages need at least that many entries.
        for (int i = 0; i < arena.unlocksHeroes.Count && i < 3; i++)
        {
            characterNames[i].text = FenleLio.TextLocalization.Localizer.GetString(arena.unlocksHeroes[i].name);
            characterImages[i].sprite = arena.unlocksHeroes[i].icon;
        }

        // The integer Random.Range excludes its max, so this preselects hero 0 or 1, never hero 2.
        HeroClicked(UnityEngine.Random.Range(0, 2));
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

    // Called by clicking the Close button
    public void ClickedClose()
    {
        var arena = GameData.GetInstance().allArenas[0].arena;
        GameAnalyticsManager.InitialSelectedHero(arena.unlocksHeroes[selectedChampion].Id);
        // Refreshes the hero bar so the newly owned hero appears before the previous panel
        // returns.
        CanvasController.GetPanel<UI_Game_Main>().ItemObjectBar.gameObject.GetComponent<UI_Game_Hero>().OnShowStarted();
        CanvasController.ReturnToPreviousPanel();
        if(onHideDone != null)
            onHideDone();
    }

    public void SkipClicked()
    {
    }

    public void ConfirmSkipClicked()
    {
        // Adds a random hero as bought but, unlike SelectChampion, does not mark it as selected;
        // selectedChampion follows it so ClickedClose reports the hero given.
        var arena = GameData.GetInstance().allArenas[0].arena;
        selectedChampion = UnityEngine.Random.Range(0, arena.unlocksHeroes.Count);
        GameData.GetInstance().AddBoughtHero(arena.unlocksHeroes[selectedChampion]);
        ClickedClose();
    }

    public void CancelSkipClicked()
    {
        
    }

    /// <summary>
    /// id indexes both unlocksHeroes and characterOutline. stats holds attack, defence and HP in
    /// that order.
    /// </summary>
    public void HeroClicked(int id)
    {
        var arena = GameData.GetInstance().allArenas[0].arena;

        stats[0].text = arena.unlocksHeroes[id].baseAttack.ToString();
        stats[1].text = arena.unlocksHeroes[id].baseDefence.ToString();
        stats[2].text = arena.unlocksHeroes[id].baseHp.ToString();

        selectedChampion = id;

        for (int i = 0; i < characterOutline.Count; i++)
        {
            characterOutline[i].SetActive(i == id);
        }
    }

    public void SelectChampion()
    {
        var arena = GameData.GetInstance().allArenas[0].arena;

        GameData.GetInstance().AddBoughtHero(arena.unlocksHeroes[selectedChampion]);
        GameData.GetInstance().playerData.SetSelected(arena.unlocksHeroes[selectedChampion]);
        ClickedClose();
    }
}
