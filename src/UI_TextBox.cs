using FenleLio.TextLocalization;
using TMPro;
using UnityEngine;

/// <summary>
/// An info bubble shown at a target (a top bar icon) with the text of a localisation id; the next
/// press anywhere closes it.
/// </summary>
public class UI_TextBox : MonoBehaviour
{
	public TextMeshProUGUI text;

	private int openedFrame;

	/// <param name="below">The bubble hangs below the target (else it sits above).</param>
	/// <param name="alignRight">The bubble extends to the left of the target (else to the right).</param>
	public void Open(RectTransform target, string localizerId, bool below = true, bool alignRight = false)
	{
		text.text = Localizer.GetString(localizerId);
		RectTransform rect = (RectTransform)transform;
		rect.pivot = new Vector2(alignRight ? 1f : 0f, below ? 1f : 0f);
		rect.position = target.position;
		openedFrame = Time.frameCount;
		gameObject.SetActive(true);
	}

	private void Update()
	{
		if (Time.frameCount > openedFrame && Input.GetMouseButtonDown(0))
		{
			gameObject.SetActive(false);
		}
	}
}
