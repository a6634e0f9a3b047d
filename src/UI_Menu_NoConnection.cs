/*
 * Shown while the network connection is lost. It animates the same searching text as matchmaking,
 * calls PhotonNetwork.Reconnect every 2 seconds, and checks the connection state on each frame.
 * When Photon reports Connected, it returns to the previous panel, invokes connectionReestablished
 * if set, and disables itself.
 */
using System;
using TMPro;
using FenleLio.TextLocalization;
using FenleLio.UI;
using UnityEngine;

public class UI_Menu_NoConnection : UI_PanelBase
{
	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	private float _timer;

	public TextMeshProUGUI SearchingText;

	public Action connectionReestablished;

	private float reconnectIn = 2f;

	public override void SetupPanel(PanelSetupBase panelData)
	{
		PanelSetup panelSetup = panelData as PanelSetup;
		if (panelSetup == null)
		{
			UnityEngine.Debug.LogError("Trying to setup panel with incorrect PanelSetup");
		}
	}

	public override void OnShowStarted()
	{
		// Re-enables Update, which switches itself off after a successful reconnect.
		enabled = true;
		string searching = Localizer.GetString("Menu_MatchMaking_Searching");
		SearchingText.text = "<b>" + searching + "...</b>";
	}

	public override void OnShowComplete()
	{
	}

	public override void OnHideStarted()
	{
	}

	public override void OnHideComplete()
	{
	}

	public void Update()
	{
		_timer += Time.deltaTime;
		string searching = Localizer.GetString("Menu_MatchMaking_Searching");
		// The dot cycle matches matchmaking: every 1.5 s, with transparent dots padding the width.
		if (_timer > 1.5f)
		{
			SearchingText.text = "<b>" + searching + "...</b>";
			_timer = 0f;
		}
		else if (_timer > 1f)
		{
			SearchingText.text = "<b>" + searching + "..</b>" + ".".AddColor(new Color(0f, 0f, 0f, 0f)).ToBoldString();
		}
		else if (_timer > 0.5f)
		{
			SearchingText.text = "<b>" + searching + ".</b>" + "..".AddColor(new Color(0f, 0f, 0f, 0f)).ToBoldString();
		}
		reconnectIn -= Time.deltaTime;
		if (reconnectIn < 0f)
		{
			// The countdown is reset before reconnecting, so attempts repeat every 2 seconds until
			// connected.
			reconnectIn = 2f;
			PhotonNetwork.Reconnect();
		}
		if (PhotonNetwork.connectionState == ConnectionState.Connected)
		{
			CanvasController.ReturnToPreviousPanel();
			if (connectionReestablished != null)
			{
				connectionReestablished();
			}
			// Stops Update until the panel is shown again, so the return and callback run only
			// once per reconnect.
			enabled = false;
		}
	}
}
