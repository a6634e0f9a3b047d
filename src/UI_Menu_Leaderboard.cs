/*
 * Shows a scrollable page of up to 100 entries from the "Trophies" PlayFab leaderboard and colours
 * the local player's row. Awake builds a fixed pool of rows between two load buttons and requests
 * the entries around the player. That callback stores the page as both initialList and
 * currentList. The load buttons request the neighbouring page by start position and lock the
 * scroller behind an overlay until LeaderboardResponse or SharedErrorCallback unlocks it. Each
 * show resets to the initial page, and Update then scrolls once to the player's row.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UI_Menu_Leaderboard : FenleLio.UI.UI_PanelBase
{
	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	public List<PlayerLeaderboardEntry> initialList = new List<PlayerLeaderboardEntry>();

	public List<PlayerLeaderboardEntry> currentList = new List<PlayerLeaderboardEntry>();

	public List<LeaderboardItem> boardItems = new List<LeaderboardItem>();

	public float leaderboardSpacing = 85f;

	public Color thisPlayerColor = Color.green;

	public Color otherPlayers = Color.white;

	/// <summary>
	/// Serves both as the number of pooled rows and as the page size sent in every request.
	/// </summary>
	private int listMax = 100;

	private float scrollOverMaxTime = 1.5f;

	public LeaderboardItem LeaderBoardItemTemplate;

	public GameObject LeaderBordTemplate;

	public Transform PlayerListParent;

	public LoadButtonItem loadButtonTemplate;

	public ScrollRectCancelInput scroller;

	public GameObject loaderOverlay;

	private LoadButtonItem topLoadButton;

	private LoadButtonItem botLoadButton;

	private bool hasCentered;

	private float currentScrollOverMax;

	/// <summary>
	/// Both properties index currentList directly, so they need a non-empty list.
	/// </summary>
	private int firstEntry => currentList[0].Position;

	private int lastEntry => currentList[currentList.Count - 1].Position;

	private void Awake()
	{
		loaderOverlay.SetActive(false);
		// The top button is created before the rows and the bottom button after them, so under
		// PlayerListParent the top button comes first and the bottom button last.
		topLoadButton = UnityEngine.Object.Instantiate(loadButtonTemplate, PlayerListParent);
		// The first action sets the vertical position to 0, the bottom of a ScrollRect. The second
		// requests the page above.
		topLoadButton.Setup("Menu_Leaderboard_GoToBot", "Menu_Leaderboard_LoadMore", delegate
		{
			scroller.verticalNormalizedPosition = 0f;
		}, delegate
		{
			GetMoreAbove();
		});
		for (int i = 0; i < listMax; i++)
		{
			boardItems.Add(UnityEngine.Object.Instantiate(LeaderBoardItemTemplate, PlayerListParent));
			boardItems[i].gameObject.SetActive(false);
		}
		botLoadButton = UnityEngine.Object.Instantiate(loadButtonTemplate, PlayerListParent);
		botLoadButton.Setup("Menu_Leaderboard_GoToTop", "Menu_Leaderboard_LoadMore", delegate
		{
			scroller.verticalNormalizedPosition = 1f;
		}, delegate
		{
			GetMoreBelow();
		});
		UpdateLeaderboardPosition();
	}

	public override void OnShowStarted()
	{
		// Clearing this lets Update scroll to the player's row again on this show.
		hasCentered = false;
		currentList = initialList;
		SetupList();
		UpdateLeaderboardPosition();
	}

	private void SetupList()
	{
		for (int i = 0; i < boardItems.Count; i++)
		{
			if (i < currentList.Count)
			{
				// Position is zero-based, so the shown rank is Position + 1. The local player's
				// row gets thisPlayerColor, and every other row gets otherPlayers.
				boardItems[i].Setup(string.Empty + (currentList[i].Position + 1), currentList[i].DisplayName, string.Empty + currentList[i].StatValue, (currentList[i].PlayFabId != PlayFabHandler.instance.GetPlayfabId()) ? otherPlayers : thisPlayerColor);
			}
			else
			{
				// Rows past the end of a short page are hidden, so a page of 40 entries leaves 60
				// pooled rows inactive.
				boardItems[i].gameObject.SetActive(false);
			}
		}
	}

	private bool GetMoreAbove()
	{
		// Position is zero-based, so position 0 is already at the top.
		if (firstEntry <= 0)
		{
			return false;
		}
		// The new page ends 8 entries into the old one. For example, a firstEntry of 250 gives 250
		// - 92 = 158, which fetches positions 158 to 257. A firstEntry of 50 gives -42, which is
		// clamped to 0.
		int startPosition = firstEntry - (listMax - 8);
		if (startPosition < 0)
		{
			startPosition = 0;
		}
		// Dragging is cancelled and the scroller disabled so the list can't move while the request
		// is pending.
		scroller.StopMovement();
		scroller.cancelCurrentDrag = true;
		scroller.enabled = false;
		loaderOverlay.SetActive(true);
		GetLeaderboard(startPosition, delegate(GetLeaderboardResult response)
		{
			// A normalized position of (0, 0) shows the bottom of the new page, where the rows
			// that were at the top of the old page now sit.
			LeaderboardResponse(response, new Vector2(0f, 0f));
		});
		return true;
	}

	private bool GetMoreBelow()
	{
		// A page shorter than listMax is taken to be the end of the board, so nothing more is
		// requested.
		if (currentList.Count < listMax)
		{
			return false;
		}
		// The new page overlaps the last 8 entries of the current one. A page starting at 158
		// covers 158 to 257, so the next starts at 158 + 92 = 250.
		int startPosition = firstEntry + (listMax - 8);
		scroller.StopMovement();
		scroller.cancelCurrentDrag = true;
		scroller.enabled = false;
		loaderOverlay.SetActive(true);
		GetLeaderboard(startPosition, delegate(GetLeaderboardResult response)
		{
			// A position of (0, 1) shows the top of the new page, where the overlapping rows now
			// sit.
			LeaderboardResponse(response, new Vector2(0f, 1f));
		});
		return true;
	}

	private void LeaderboardResponse(GetLeaderboardResult response, Vector2 scrollNormalPos)
	{
		scroller.enabled = true;
		loaderOverlay.SetActive(false);
		scroller.StopMovement();
		scroller.cancelCurrentDrag = false;
		// An empty result leaves the current list and scroll position as they were and only
		// unlocks the scroller.
		if (response.Leaderboard.Count > 0)
		{
			currentList = response.Leaderboard;
			SetupList();
			scroller.normalizedPosition = scrollNormalPos;
			scroller.StopMovement();
		}
	}

	private void Update()
	{
		for (int i = 0; i < currentList.Count && i < boardItems.Count; i++)
		{
			// The hasCentered flag limits this to the first matching row per show.
			if (currentList[i] != null && currentList[i].DisplayName != null && !hasCentered && currentList[i].PlayFabId == PlayFabHandler.instance.GetPlayfabId())
			{
				hasCentered = true;
				// This maps the row index to a position where the top row is 1 and the last row is
				// 0. For example, with 100 rows and the player at index 33, the position is 1 -
				// 33/99 ≈ 0.667.
				scroller.normalizedPosition = new Vector2(0f, 1f - (float)i / (currentList.Count - 1));
			}
		}
	}

	private void GetLeaderboard(int topPosition, Action<GetLeaderboardResult> callback)
	{
		// StartPosition is the zero-based rank of the first entry to return.
		PlayFab.PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest
		{
			MaxResultsCount = listMax,
			StatisticName = "Trophies",
			StartPosition = topPosition
		}, callback, SharedErrorCallback);
	}

	public void UpdateLeaderboardPosition()
	{
		loaderOverlay.SetActive(true);
		PlayFab.PlayFabClientAPI.GetLeaderboardAroundPlayer(new GetLeaderboardAroundPlayerRequest
		{
			StatisticName = "Trophies",
			MaxResultsCount = listMax
		}, GetLeaderboardAroundPlayerCallback, SharedErrorCallback);
	}

	private void GetLeaderboardAroundPlayerCallback(GetLeaderboardAroundPlayerResult result)
	{
		loaderOverlay.SetActive(false);
		// Both fields refer to the same result list, and OnShowStarted restores currentList from
		// initialList.
		initialList = result.Leaderboard;
		currentList = result.Leaderboard;
		SetupList();
	}

	/// <summary>
	/// Handles failures of both request kinds, so it undoes the scroller lock and the overlay that
	/// either of them set.
	/// </summary>
	private void SharedErrorCallback(PlayFabError error)
	{
		scroller.enabled = true;
		scroller.cancelCurrentDrag = false;
		loaderOverlay.SetActive(false);
		UnityEngine.Debug.LogError("Error getting leaderboard");
	}

	public void ClickedClose()
	{
		FenleLio.UI.CanvasController.ReturnToPreviousPanel();
	}
}
