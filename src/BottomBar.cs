/*
 * Keeps the bottom navigation bar's notification badges in step with the player's state. Start
 * stores the component in the static field, so the static UpdateIcons only works once Start has
 * run. Each refresh does four things: it clears the battle badge, shows "1" on the shop badge,
 * shows "+" on the hero badge when a hero can be bought or a star reward is ready, and shows the
 * number of upgradable items on the item badge.
 */
using FenleLio;
using FenleLio.UI;
using UnityEngine;
using UnityEngine.UI;

public class BottomBar : MonoBehaviour
{
    public static BottomBar ourInstance;

    public Image shopGlow;
    public Image heroGlow;
    public Image itemGlow;
    public Image homeGlow;

    public UI_Button shopButton;
    public UI_Button heroButton;
    public UI_Button itemButton;
    public UI_Button homeButton;

    public AnimationManager shopAnim;
    public AnimationManager heroAnim;
    public AnimationManager itemAnim;
    public AnimationManager homeAnim;

    public NotificationIcon shopIcon;
    public NotificationIcon battleIcon;
    public NotificationIcon heroIcon;
    public NotificationIcon itemIcon;

    void Start()
    {
        ourInstance = this;
    }

    public static void UpdateIcons()
    {
        ourInstance._UpdateIcons();
    }

    void _UpdateIcons()
    {
        battleIcon.DisableIcon();

        // The shop badge needs both conditions: the starter pack is not owned, and the HasSeenShop
        // preference (default 0) is not 1.
        if (!GameData.GetInstance().HasBoughtIAPPackage(IAPManager.ShopItem.SWIPE_IAP_4_StarterPack.ToString()) && PlayerPrefs.GetInt("HasSeenShop", 0) != 1)
        {
            shopIcon.EnableIcon("1");
        }
        else
        {
            shopIcon.DisableIcon();
        }

        var heroes = GameData.GetInstance().GetBoughtHeroes();
        bool claimableStarReward = false;

        foreach (var hero in heroes)
        {
            int starsGained = PlayFabHandler.instance.balancing.GetHighestClaimedStar(hero.Id);
            var mission = PlayFabHandler.instance.balancing.genericInfo.GetMissionForHero(hero.Id);
            int battlesWon = PlayFabHandler.instance.balancing.GetWonBattles(hero.Id);
            // Removes the wins already used by each claimed star. For example, with thresholds [3,
            // 5, 8], two stars claimed and 12 wins, 4 wins remain toward the third threshold of 8.
            // The bound on the list count keeps the index in range.
            for (int i = 0; i < starsGained && i < mission.missionUnlockedAt.Count; i++) battlesWon -= mission.missionUnlockedAt[i];
            // A hero counts as claimable while it has an unclaimed mission chest whose wins are
            // reached (as UI_Game_Hero.UpdateProgression); one match is enough to show the badge.
            if (starsGained < 3 && starsGained < mission.missionUnlockedAt.Count && battlesWon >= mission.missionUnlockedAt[starsGained])
            {
                claimableStarReward = true;
                break;
            }
        }

        if (GameData.GetInstance().CanPurchaseHero() || claimableStarReward)
        {
            heroIcon.EnableIcon("+");
        }
        else
        {
            heroIcon.DisableIcon();
        }

        var upgradableItemsCount = GameData.GetInstance().GetUpgradableItemsCount();

        if (upgradableItemsCount > 0)
        {
            // Counts from 1 to 9 show as a digit, and anything above 9 shows as "9+", so the badge
            // text stays at most two characters.
            if (upgradableItemsCount > 9)
            {
                itemIcon.EnableIcon("9+");
            }
            else
            {
                itemIcon.EnableIcon("" + upgradableItemsCount);
            }
        }
        else
        {
            itemIcon.DisableIcon();
        }
    }
}
