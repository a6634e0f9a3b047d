/*
 * Lists every arena as a scrollable entry and shows the heroes unlocked by the selected one,
 * greying out locked content with dedicated materials. OnShowStarted clones arenaTemplate once per
 * arena in GameData and compares each unlock threshold with the player's trophies. It registers
 * each icon with arenaScroller and then selects arena 0. OnHideComplete destroys the clones so the
 * next show rebuilds them, and SelectArena resizes heroGrid to the selected arena's hero count,
 * reusing slots it already has.
 */
using System;
using System.Linq;
using System.Text;
using FenleLio.UI;
using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Menu_Arenas : UI_PanelBase
{
    [SerializeField] public GameObject arenaTemplate, heroTemplate;
    [SerializeField] public GridLayoutGroup grid, heroGrid;
    [SerializeField] public TextLocalizer header;
    [SerializeField] public ArenaScroller arenaScroller;
    [SerializeField] public Material areaLockedMaterial;
    [SerializeField] public Material heroLockedMaterial;
    /// <summary>
    /// Read in OnShowStarted before SelectArena(0) resets it, so the initial scroll position
    /// reflects the selection left from the previous show.
    /// </summary>
    int arena = 0;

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
        PanelSetup setup = panelData as PanelSetup;
        if (setup == null)
        {
            Debug.LogError("Trying to setup panel with incorrect PanelSetup");
        }
    }

    public override void OnShowStarted()
    {
        // Deactivating the templates makes every clone start inactive; arena entries are activated
        // right after cloning and hero slots in SelectArena.
        arenaTemplate.gameObject.SetActive(false);
        heroTemplate.gameObject.SetActive(false);
        for (int i = 0; i < GameData.GetInstance().allArenas.Count; i++)
        {
            var arenaEntry = Instantiate(arenaTemplate);
            arenaEntry.SetActive(true);
            var img = arenaEntry.GetComponentInChildren<Image>(true);
            if (img != null)
            {
                img.sprite = GameData.GetInstance().allArenas[i].arena.icon;
            }
            var text = arenaEntry.GetComponentInChildren<TextMeshProUGUI>(true);
            if (text != null)
            {
                text.text = Localizer.GetString(GameData.GetInstance().allArenas[i].arena.ArenaName).ToBoldString();
            }
            var lockText = img.GetComponentInChildren<TextLocalizer>();
            // Example: an arena unlocked at 400 trophies with the player at 250 gives 150, so the
            // icon gets areaLockedMaterial and the lock label shows 400; at 400 or more trophies
            // the lock label's parent is hidden instead.
            var missingTrophies = GameData.GetInstance().allArenas[i].unlockedAtTrophie - GameData.GetInstance().playerData.trophies;
            if (missingTrophies > 0)
            {
                img.material = areaLockedMaterial;
                lockText.SetTextParams(GameData.GetInstance().allArenas[i].unlockedAtTrophie + string.Empty);
            }
            else
            {
                img.material = null;
                lockText.transform.parent.gameObject.SetActive(false);
            }
            arenaEntry.transform.SetParent(grid.transform);
            arenaEntry.transform.ResetVal();
            arenaScroller.AddScalableObject(img);
        }
        var rect = grid.GetComponentInParent<ScrollRect>();
        if (rect != null)
        {
            // Maps the selected index onto the horizontal scroll range: index 2 of 5 arenas gives
            // 0.4.
            rect.normalizedPosition = new Vector2((float)arena / GameData.GetInstance().allArenas.Count, 0f);
        }
        SelectArena(0);
    }

    public override void OnShowComplete()
    {
    }

    public override void OnHideStarted()
    {
    }

    public override void OnHideComplete()
    {
        // Destroy is deferred to the end of the frame, so childCount and child indices stay stable
        // while this loop runs.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            Destroy(grid.transform.GetChild(i).gameObject);
        }
    }

    public new void Update()
    {


    }

    public void ClickedClose()
    {
        CanvasController.ReturnToPreviousPanel(null);
    }

    public void SelectArena(int id)
    {
        // Only the header text, shown 1-based so id 0 displays 1, and the stored selection depend
        // on this range check.
        if (id.IsInBound(0, GameData.GetInstance().allArenas.Count - 1))
        {
            header.SetTextParams((id + 1).ToString());
            arena = id;
        }
        var missingTrophies = GameData.GetInstance().allArenas[id].arena.unlockedAtTrophie - GameData.GetInstance().playerData.trophies;
        // Surplus slots beyond this arena's hero count are destroyed, and because Destroy is
        // deferred they still count in childCount this frame, so the grow step below only runs
        // when there are too few. Example: 3 heroes with 5 slots destroys slots 3 and 4; 3 heroes
        // with 2 slots clones one more.
        for (int i = GameData.GetInstance().allArenas[id].unlocksHeroes.Count; i < heroGrid.transform.childCount; i++)
        {
            Destroy(heroGrid.transform.GetChild(i).gameObject);
        }
        if (heroGrid.transform.childCount < GameData.GetInstance().allArenas[id].unlocksHeroes.Count)
        {
            for (int i = heroGrid.transform.childCount; i < GameData.GetInstance().allArenas[id].unlocksHeroes.Count; i++)
            {
                GameObject heroSlot = Instantiate(heroTemplate);
                // Passing false keeps the template's local layout values instead of preserving its
                // world position under the grid.
                heroSlot.transform.SetParent(heroGrid.transform, false);
            }
        }
        for (int i = 0; i < GameData.GetInstance().allArenas[id].unlocksHeroes.Count; i++)
        {
            // Clones of the inactive template must be activated here; slots without a child are
            // shown but get no icon.
            heroGrid.transform.GetChild(i).gameObject.SetActive(true);
            if (heroGrid.transform.GetChild(i).childCount > 0)
            {
                var img = heroGrid.transform.GetChild(i).GetChild(0).GetComponent<Image>();
                var slotImage = heroGrid.transform.GetChild(i).GetComponent<Image>();
                img.sprite = GameData.GetInstance().allArenas[id].unlocksHeroes[i].icon;
                // Both the icon (first child) and the slot background get heroLockedMaterial while
                // trophies are missing, and the material is cleared otherwise so a reused slot
                // does not keep a previous arena's lock.
                if (missingTrophies > 0)
                {
                    img.material = heroLockedMaterial;
                    slotImage.material = heroLockedMaterial;
                }
                else
                {

                    img.material = null;
                    slotImage.material = null;
                }
            }
        }
    }
}
