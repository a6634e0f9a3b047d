/*
 * Fills a purchasable pack's price and reward labels and, during a sale, shows the time left until
 * the sale ends, refreshed on a repeating timer.
 */
using System;
using FenleLio.UI;
using TMPro;
using UnityEngine;

public class IAPPackElement : MonoBehaviour
{
    public TMP_Text price;
    public TMP_Text gemAmount;
    public TMP_Text goldAmount;
    public TMP_Text timeLeft;
    private DateTime endOfSale;
    private bool hasSale;

    public void Setup(string priceStr, string goldAmountStr, string gemAmountStr = "")
    {
        this.price.text = priceStr;
        this.goldAmount.text = goldAmountStr;
        if (this.gemAmount != null)
        {
            this.gemAmount.text = gemAmountStr;
        }
    }

    public void StartCountDown(DateTime endOfSale)
    {
        // Cancels any earlier repeating timer on this component, so calling this again does not
        // leave two refresh loops running.
        this.CancelInvoke();
        this.hasSale = true;
        if (this.timeLeft != null)
        {
            this.timeLeft.gameObject.SetActive(true);
        }
        this.endOfSale = endOfSale;
        if (this.timeLeft != null)
        {
            this.timeLeft.text = endOfSale.Subtract(DateTime.Now).GetXhXminText(true);
        }
        // The first refresh comes after one second, then one every sixty seconds. The method is
        // looked up by this string, so renaming UpdateTimer silently stops the timer.
        this.InvokeRepeating("UpdateTimer", 1f, 60f);
    }

    private void UpdateTimer()
    {
        if (this.timeLeft != null)
        {
            this.timeLeft.text = endOfSale.Subtract(DateTime.Now).GetXhXminText(true);
        }
    }
}
