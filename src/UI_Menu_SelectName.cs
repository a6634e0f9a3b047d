/*
 * Lets the player choose a display name in two steps. CheckName sends the typed name to PlayFab
 * through PlayFabHandler; if it is accepted, the name is stored and the button turns into Confirm,
 * and a second press then closes the panel. SetName records a new name and resets that state, and
 * OnHideComplete runs the one-shot callback.
 */
using System;
using UnityEngine;
using PlayFab.ClientModels;
using PlayFab;
using FenleLio.UI;
using FenleLio.TextLocalization;
using FenleLio.Audio;
using UnityEngine.UI;
using TMPro;

public class UI_Menu_SelectName : UI_PanelBase
{
	public UI_Button continueButton;

	public UI_Button closeButton;

	public TextMeshProUGUI errorMessage;

	public TMP_InputField textField;

	public Action callback;

	public string originalName;

	private bool isActive;

	private bool foundNameThatWorks;

	private string currentName = string.Empty;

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
		PanelSetup panelSetup = panelData as PanelSetup;
		if (panelSetup == null)
		{
			Debug.LogError("Trying to setup panel with incorrect PanelSetup");
		}
	}

	public override void OnShowStarted()
	{
		errorMessage.text = string.Empty;
		textField.text = GameData.GetInstance().playerData.playerName;
		continueButton.interactable = true;
		// Closing is only allowed once a name exists; in the tutorial the close button is hidden.
		closeButton.interactable = !string.IsNullOrEmpty(textField.text);
		continueButton.SetText("Check");
		currentName = textField.text;
		isActive = true;
		closeButton.gameObject.SetActive(!GameData.GetInstance().playerData.IsShowingTutorial);
	}

	public override void OnShowComplete()
	{
	}

	public override void OnHideStarted()
	{
	}

	public override void OnHideComplete()
	{
		if (callback != null)
		{
			// Cleared before the call, so a callback that sets a new one is not wiped afterwards.
			Action action = callback;
			callback = null;
			action();
		}
	}

	public void ClickedClose()
	{
		// Blocks a second return to the previous panel until OnShowStarted sets the flag again.
		if (isActive)
		{
			isActive = false;
			CanvasController.ReturnToPreviousPanel();
		}
	}

	public void CheckName()
	{
		// After a successful check, the same button acts as Confirm and closes the panel.
		if (foundNameThatWorks)
		{
			ClickedClose();
			return;
		}
		errorMessage.text = Localizer.GetString("Menu_SelectName_Connecting", TextType.SwipeFighters);
		continueButton.interactable = false;
		closeButton.interactable = false;
		PlayFabHandler.instance.UpdateDisplayName(currentName, delegate(UpdateUserTitleDisplayNameResult result)
		{
			// A result that differs from the name asked for is treated as taken; the player's own
			// stored name is accepted like any free one.
			if (result.DisplayName != currentName)
			{
				continueButton.SetText("Check");
				foundNameThatWorks = false;
				errorMessage.text = Localizer.GetString("Menu_SelectName_AlreadyTaken", TextType.SwipeFighters).ToBoldString();
			}
			else
			{
				continueButton.SetText("Confirm");
				continueButton.interactable = true;
				foundNameThatWorks = true;
				errorMessage.text = string.Empty;
				GameData.GetInstance().playerData.playerName = currentName;
			}
		}, delegate(PlayFabError error)
		{
			continueButton.interactable = true;
			continueButton.SetText("Check");
			foundNameThatWorks = false;
			// If the name is already the player's own, no error text is set.
			if (GameData.GetInstance().playerData.playerName == currentName)
			{
				continueButton.interactable = true;
			}
			else
			{
				Debug.LogError(error.ErrorMessage);
				// Matched against the exact message text from the server.
				if ("Name not available" == error.ErrorMessage)
				{
					errorMessage.text = Localizer.GetString("Menu_SelectName_AlreadyTaken", TextType.SwipeFighters).ToBoldString();
				}
				else
				{
					errorMessage.text = Localizer.GetString("Menu_SelectName_ConnectProblem", TextType.SwipeFighters).ToBoldString();
				}
			}
		});
	}

	public void SetName(string newName)
	{
		currentName = newName;
		foundNameThatWorks = false;
		continueButton.SetText("Check");
		continueButton.interactable = true;
	}

	public bool CheckIfAcceptable(string name)
	{
		// Null, empty or shorter than 3 characters is rejected, so "ab" fails and "abc" passes.
		if (string.IsNullOrEmpty(name) || name.Length < 3)
		{
			return false;
		}
		return true;
	}
}
