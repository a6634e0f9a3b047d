/*
 * Sets the labels and click handlers of two buttons, translating the given keys through the
 * localizer with no format arguments.
 */
using TMPro;
using FenleLio.TextLocalization;
using FenleLio.UI;
using UnityEngine;
using UnityEngine.Events;

public class LoadButtonItem : MonoBehaviour
{
    public UI_Button gotoButton;
    public TextMeshProUGUI goToText;
    public UI_Button loadMoreButton;
    public TextMeshProUGUI loadMoreText;

    public void Setup(string goToStr, string loadMoreStr, UnityAction onGoTo, UnityAction onLoadMore)
    {
        this.goToText.text = Localizer.GetString(goToStr, TextType.SwipeFighters, new string[0]);
        this.loadMoreText.text = Localizer.GetString(loadMoreStr, TextType.SwipeFighters, new string[0]);

        // Clearing listeners first stops a reused item from also firing the handlers of an earlier
        // Setup call on each click.
        this.gotoButton.onClick.RemoveAllListeners();
        this.gotoButton.onClick.AddListener(onGoTo);

        this.loadMoreButton.onClick.RemoveAllListeners();
        this.loadMoreButton.onClick.AddListener(onLoadMore);
    }
}
