using System;
using FenleLio.TextLocalization;
using FenleLio.UI;
using TMPro;

/// <summary>
/// The generic alert popup: header "Alert_&lt;name&gt;_Header" and message "Alert_&lt;name&gt;_Body" with
/// one button (OK) or two (Confirm, Cancel). A button closes the alert, then runs its action.
/// </summary>
public class UI_Alert_Generic : UI_PanelBase
{
	public enum Alert1Button
	{
		NotEnoughGemsGoToShopOk,
		OnlyActiveChestCanBeOpened,
		NoVideoes,
		PlayerDisconnected
	}

	public enum Alert2Button
	{
		NotEnoughCoinsGoToShopConfirm,
		NotEnoughGemsGoToShopConfirm
	}

	public class PanelSetup : PanelSetupBase
	{
		public string alertName;
		public bool twoButtons;
		public Action onConfirm;
		public Action onCancel;
		public bool forceClose;
	}

	public TextMeshProUGUI header;
	public TextMeshProUGUI body;
	public UI_Button confirmButton;
	public UI_Button cancelButton;

	private PanelSetup setup;

	/// <param name="forceOpen">Show at once, without the animation.</param>
	public static void Open(Alert1Button alert, Action onOk = null, bool forceOpen = false)
	{
		Open(new PanelSetup { alertName = alert.ToString(), onConfirm = onOk }, forceOpen);
	}

	/// <param name="forceClose">Close at once, without the animation, when a button is pressed.</param>
	public static void Open(Alert2Button alert, Action onConfirm = null, Action onCancel = null, bool forceOpen = false, bool forceClose = false)
	{
		Open(new PanelSetup { alertName = alert.ToString(), twoButtons = true, onConfirm = onConfirm, onCancel = onCancel, forceClose = forceClose }, forceOpen);
	}

	// An alert already open stays as it is: InGameManager asks again every frame while the opponent is gone.
	private static void Open(PanelSetup setup, bool forceOpen)
	{
		if (CanvasController.Instance.IsPanelActive<UI_Alert_Generic>())
		{
			return;
		}
		if (forceOpen)
		{
			CanvasController.ForceOpenPanel(Panels.Alert.Generic, setup);
		}
		else
		{
			CanvasController.OpenPanel(Panels.Alert.Generic, setup);
		}
	}

	public void Awake()
	{
		confirmButton.onClick.AddListener(ClickedConfirm);
		cancelButton.onClick.AddListener(ClickedCancel);
	}

	public override void SetupPanel(PanelSetupBase panelSetup)
	{
		setup = (PanelSetup)panelSetup;
		header.text = Localizer.GetString("Alert_" + setup.alertName + "_Header");
		body.text = Localizer.GetString("Alert_" + setup.alertName + "_Body");
		confirmButton.SetText(setup.twoButtons ? "Alert_Confirm" : "Alert_Ok");
		cancelButton.SetText("Alert_Cancel");
		cancelButton.gameObject.SetActive(setup.twoButtons);
	}

	public void ClickedConfirm()
	{
		Close(true);
	}

	public void ClickedCancel()
	{
		Close(false);
	}

	// The setup is dropped on the first press, so a second press while closing does nothing.
	private void Close(bool confirmed)
	{
		if (setup == null)
		{
			return;
		}
		PanelSetup closing = setup;
		setup = null;
		Action then = confirmed ? closing.onConfirm : closing.onCancel;
		if (closing.forceClose)
		{
			CanvasController.ForceClosePanel(panelData, then);
		}
		else
		{
			ClosePanel(then);
		}
	}
}
