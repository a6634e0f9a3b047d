/*
 * Shows one hero's portrait, localized texts, base stats and purchase price, and buys that hero
 * with soft currency. ShowHero must run before ClickedPurchase, since the purchase reads the hero
 * it stores. The price is looked up each time from the balancing data held by PlayFabHandler.
 * Showing the panel also opens TopBar, and the close, purchase and shop-redirect paths close it
 * again.
 */
using System.Text;
using FenleLio.UI;
using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_Menu_BuyHero : UI_PanelBase
{
    [SerializeField] public Image portrait;
    [SerializeField] public TextMeshProUGUI header, description, attackHeader, attackValue, defenceHeader, defenceValue, HpHeader, HpValue, priceTag;

    private Hero currentHero;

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
    }

    public override void OnShowComplete()
    {
        CanvasController.OpenPanel(Panels.Menu.TopBar, null, false);
    }

    public override void OnHideStarted()
    {
    }

    public override void OnHideComplete()
    {
    }

    public void ClickedClose()
    {
        CanvasController.ClosePanel(Panels.Menu.TopBar, null, false);
        CanvasController.ClosePanel(Panels.Menu.BuyHero, null, false);
    }

    public void ClickedPurchase()
    {
        // The affordability result is captured once so that after a purchase lowers the balance,
        // the second check below does not also raise the not-enough-coins alert. Example: 150
        // coins and a cost of 100 buys the hero and leaves 50.
        var canBuy = GameData.GetInstance().playerData.softCurrency >= PlayFabHandler.instance.balancing.genericInfo.GetPurchaseCost(currentHero.Id);
        if (canBuy)
        {
            GameData.GetInstance().playerData.softCurrency -= PlayFabHandler.instance.balancing.genericInfo.GetPurchaseCost(currentHero.Id);
            GameAnalyticsManager.CoinsSpent(PlayFabHandler.instance.balancing.genericInfo.GetPurchaseCost(currentHero.Id), "Bought_" + currentHero.Id);
            GameData.GetInstance().playerData.AddHero(currentHero);
            // After the hero is added, the non-UI panels and TopBar close and BottomBar refreshes
            // its icons.
            CanvasController.CloseAllNonUIPanels();
            CanvasController.ClosePanel(Panels.Menu.TopBar);
            BottomBar.UpdateIcons();
        }
        if(!canBuy)
        {
            // The confirm callback closes TopBar and the other non-UI panels first, and opens the
            // shop on UI_Game_Main only once that closing has finished.
            UI_Alert_Generic.Open(UI_Alert_Generic.Alert2Button.NotEnoughCoinsGoToShopConfirm, 
                () =>
                    {
                        CanvasController.ClosePanel(Panels.Menu.TopBar, null, false);
                        CanvasController.CloseAllNonUIPanels(() =>
                        {
                            var panel = CanvasController.GetPanel<UI_Game_Main>();
                            panel.ShowShop();
                        });
                    }, 
               null, 
               true,
               true);
        }
        
    }

    public void ShowHero(Hero hero)
    {
        currentHero = hero;
        portrait.sprite = hero.icon;
        header.text = Localizer.GetString(hero.name);
        description.text = Localizer.GetString(hero.description);
        attackValue.text = hero.baseAttack.ToString();
        defenceValue.text = hero.baseDefence.ToString();
        HpValue.text = hero.baseHp.ToString();

        // The shown price comes from the same lookup that ClickedPurchase charges.
        priceTag.text = PlayFabHandler.instance.balancing.genericInfo.GetPurchaseCost(hero.Id).ToString();
    }

    

    

    
}
