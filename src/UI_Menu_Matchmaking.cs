/*
 * Runs Photon matchmaking in an SQL lobby. On each frame, Update animates the searching text,
 * CheckOwnRoom creates or manages the player's own two-player room, and TryFindMatch periodically
 * searches for a room whose trophy value lies in a window that widens as the search goes on. Once
 * the own room holds two players, the player's hero, stats and items are sent by RPC each frame,
 * and the game scene loads once the network object has collected two such sets. If the room still
 * has one player when a random 6 to 12 second timer runs out, the room is left and a single-player
 * match starts instead.
 */
using System.Collections.Generic;
using ExitGames.Client.Photon;
using TMPro;
using FenleLio.Audio;
using FenleLio.Loading;
using FenleLio.TextLocalization;
using FenleLio.UI;
using UnityEngine;

public class UI_Menu_Matchmaking : UI_PanelBase
{
	public class PanelSetup : PanelSetupBase
	{
		public string data;

		public PanelSetup(string data)
		{
			this.data = data;
		}
	}

	public TextLocalizer hintText;

	public TextMeshProUGUI SearchingText;

	[System.NonSerialized]
	public bool allowConnections = true;

	private TypedLobby lobbyInfo;

	private float _timer;

	private bool _startedGame;

	private float _counter;

	private NetworkConnection nc;

	private bool ownRoomIsFull;

	private bool isJoiningRoom;

	public Vector2 optimalTarget;

	public Vector2 maxDifForTarget;

	private float searchDuration;

	private float nextCheckIn;

	private float blockOwnRoomFor;

	private bool enableJoinFromUpdate;

	private bool creatingARoom;

	private float startSinglePLayerIn = 60f;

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
		// Picks one hint at random from the localizer's hint table.
		string localizerid = FenleLio.Singletons.SingletonAsset<FenleLio.TextLocalization.Localizer>.Instance.sfHintsInfo.dataArray[UnityEngine.Random.Range(0, FenleLio.Singletons.SingletonAsset<FenleLio.TextLocalization.Localizer>.Instance.sfHintsInfo.dataArray.Length)].Localizerid;
		hintText.SetText(localizerid, TextType.Hints);
		_timer = 0f;
		_startedGame = false;
		_counter = 0f;
		searchDuration = 0f;
		ownRoomIsFull = false;
		isJoiningRoom = false;
		blockOwnRoomFor = 0f;
		// An SQL lobby is what lets TryFindMatch filter rooms with a query on the "C0" property.
		lobbyInfo = new TypedLobby("DefaultLobby", LobbyType.SqlLobby);
		if (allowConnections)
		{
			PhotonNetwork.JoinLobby(lobbyInfo);
		}
		// These timers are randomized per show. The first search runs after 3 to 6 seconds, and
		// the single-player fallback after 6 to 12 seconds.
		startSinglePLayerIn = Random.Range(6f, 12f);
		nextCheckIn = Random.Range(3f, 6f);
	}

	public override void OnShowComplete()
	{
		// Clearing the collected user infos makes the count check in CheckOwnRoom start from zero
		// for this search.
		NetworkConnection networkConnection = GameObject.Find("NetworkConnection").GetComponent<NetworkConnection>();
		networkConnection.DoneSendingUserInfo.Clear();
		networkConnection.userInfos.Clear();
		SoundManager.PlayLooping("SearchingForOponent");
	}

	public override void OnHideStarted()
	{
		PhotonNetwork.LeaveLobby();
	}

	public override void OnHideComplete()
	{
		UI_Game_Main panel = CanvasController.GetPanel<UI_Game_Main>();
	}

	public void Update()
	{
		blockOwnRoomFor -= Time.deltaTime;
		_timer += Time.deltaTime;
		string searching = Localizer.GetString("Menu_MatchMaking_Searching");
		// The text cycles every 1.5 s. From 0.5 to 1 s it shows one visible dot and two
		// transparent ones, from 1 to 1.5 s two visible and one transparent, and then three
		// visible dots, after which the timer restarts. The transparent dots keep the text width
		// constant.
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
		CheckOwnRoom();
		TryFindMatch();
		_counter += Time.deltaTime;
		searchDuration += Time.deltaTime;
		startSinglePLayerIn -= Time.deltaTime;
		// A player list of one or fewer means no opponent has joined, so the fallback fires only
		// without an opponent and before any match started.
		if (startSinglePLayerIn < 0f && PhotonNetwork.playerList.Length <= 1 && !_startedGame)
		{
			LeaveRoom();
			ClickedSingelplayer();
		}
	}

	public void ClickedClose()
	{
		CanvasController.ReturnToPreviousPanel();
		// Closing the room before leaving keeps anyone else from joining it.
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}
		SoundManager.StopSound("SearchingForOponent");
	}

	public void ClickedSingelplayer()
	{
		SearchingText.text = Localizer.GetString("Menu_MatchMaking_FoundOpponent");
		// The integer Range excludes its maximum, hence the + 1. With a highest unlocked level of
		// 3, the suggested level is 0 to 3.
		GameData.GetInstance().playerData.SuggestedLevel = Random.Range(0, GameData.GetInstance().GetHighestUnlockedArenaLevel() + 1);
		// hideSoundName is cleared while the room is left and the search sound stopped, then
		// restored.
		string hideSound = hideSoundName;
		hideSoundName = string.Empty;
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}
		SoundManager.StopSound("SearchingForOponent");
		hideSoundName = hideSound;
		GameData.GetInstance().Singelplayer = true;
		_startedGame = true;
		TrackStartMatch(online: false);
		// The scene loads after a random 1 to 2 second delay, with the text switched to the
		// starting message.
		StartCoroutine(DelayedAction(Random.Range(1f, 2f), delegate
		{
			SearchingText.text = Localizer.GetString("Menu_MatchMaking_Starting");
			SoundManager.StopSound("SearchingForOponent");
			LoadingController.LoadSceneNow(SceneName.InGameScene);
		}));
	}

	private System.Collections.IEnumerator DelayedAction(float delay, System.Action action)
	{
		yield return new WaitForSeconds(delay);

		action();
	}

	public void CheckOwnRoom()
	{
		if (allowConnections)
		{
			// Rooms are only created or managed while in a lobby, not mid-join, not during the 0.3
			// s before a search, and not during the block set after a join attempt; once a match
			// has started, no new room is created.
			if (!isJoiningRoom && PhotonNetwork.connectedAndReady && PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster && PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToGameserver && lobbyInfo != null && !(nextCheckIn < 0.3f) && !(blockOwnRoomFor > 0f) && (!_startedGame || PhotonNetwork.room != null))
			{
				if (PhotonNetwork.room == null)
				{
					// Creates an open, visible room for two players. Only "C0" is exposed to the
					// lobby, and that is the property the SQL filter in TryFindMatch compares.
					RoomOptions roomOptions = new RoomOptions();
					roomOptions.MaxPlayers = 2;
					roomOptions.IsOpen = true;
					roomOptions.IsVisible = true;
					Hashtable propsToSet = new Hashtable
					{
						{
							"Trophies",
							GameData.GetInstance().playerData.trophies
						},
						{
							"C0",
							GameData.GetInstance().playerData.trophies
						}
					};
					roomOptions.CustomRoomProperties = propsToSet;
					roomOptions.CustomRoomPropertiesForLobby = new string[1]
					{
						"C0"
					};
					roomOptions.PublishUserId = true;
					// A random integer is appended to the player name so that two players with the
					// same name are unlikely to pick the same room name.
					PhotonNetwork.CreateRoom(GameData.GetInstance().playerData.playerName + Random.Range(0, int.MaxValue), roomOptions, lobbyInfo);
				}
				else
				{
					if (PhotonNetwork.room.PlayerCount >= 2)
					{
						// The room is closed once full so that no third player can join.
						if (PhotonNetwork.room.IsOpen)
						{
							PhotonNetwork.room.IsOpen = false;
						}
						// The frame that first sees two players only sets ownRoomIsFull, so
						// sending starts on the following frame.
						if (ownRoomIsFull && !_startedGame)
						{
							if (nc == null)
							{
								nc = GameObject.Find("NetworkConnection").GetComponent<NetworkConnection>();
							}
							SearchingText.text = Localizer.GetString("Menu_MatchMaking_FoundOpponent");
							// The user info is ordered as hero id, player name, trophies, level,
							// suggested level, and set bonus, followed by one "level,Id" entry per
							// equipped item.
							List<string> userInfo = new List<string>();
							userInfo.Add(GameData.GetInstance().playerData.GetSelectedHero().Id);
							userInfo.Add(GameData.GetInstance().playerData.playerName);
							userInfo.Add(GameData.GetInstance().playerData.trophies.ToString());
							userInfo.Add(GameData.GetInstance().playerData.level.ToString());
							GameData.GetInstance().playerData.SuggestedLevel = Random.Range(0, GameData.GetInstance().GetHighestUnlockedArenaLevel() + 1);
							userInfo.Add(GameData.GetInstance().playerData.SuggestedLevel.ToString());
							List<ItemTemplate> equippedItems = new List<ItemTemplate>();
							if (GameData.GetInstance().playerData.GetSelectedHeroEquipment() != null)
							{
								equippedItems = GameData.GetInstance().playerData.GetSelectedHeroEquipment().equipedItems;
							}
							// The G4 format writes the set bonus with at most four significant
							// digits.
							userInfo.Add(PlayFabHandler.instance.balancing.GetSetBonus(equippedItems, GameData.GetInstance().playerData.GetSelectedHero().Id).ToString("G4"));
							for (int i = 0; i < equippedItems.Count; i++)
							{
								userInfo.Add(equippedItems[i].level.ToString() + "," + equippedItems[i].Id);
							}
							// While fewer than two user infos have been collected, the info is
							// resent on every frame. Once two are in, it is sent once more and the
							// match starts as multiplayer, which stops further sends through
							// _startedGame.
							if (nc.DoneSendingUserInfo.Count < 2)
							{
								nc.pv.RPC("DoneSendingUserInfoRPC", PhotonTargets.All, PhotonNetwork.player.UserId, userInfo.ToArray());
							}
							else
							{
								nc.pv.RPC("DoneSendingUserInfoRPC", PhotonTargets.All, PhotonNetwork.player.UserId, userInfo.ToArray());
								GameData.GetInstance().Singelplayer = false;
								SoundManager.StopSound("SearchingForOponent");
								LoadingController.LoadSceneNow(SceneName.InGameScene);
								TrackStartMatch(online: true);
								ownRoomIsFull = false;
								_startedGame = true;
							}
							_counter = 0f;
						}
						ownRoomIsFull = true;
					}
					if (_startedGame)
					{
						SearchingText.text = Localizer.GetString("Menu_MatchMaking_Starting");
					}
				}
			}
		}
	}

	private void TrackStartMatch(bool online)
	{
		// Reports the match start, the hero with trophies, and the items in slots 0, 1 and 2 as
		// helmet, other and weapon. Slots that are missing or convert to false are skipped. A
		// UnityException is swallowed so that reporting can't stop the match from starting.
		try
		{
			GameAnalyticsManager.MatchStarted(online);
			GameAnalyticsManager.MatchStartWithHero(GameData.GetInstance().playerData.GetSelectedHero().Id, GameData.GetInstance().playerData.trophies);
			HeroEquipment selectedHeroEquipment = GameData.GetInstance().playerData.GetSelectedHeroEquipment();
			if (selectedHeroEquipment != null)
			{
				if (selectedHeroEquipment.equipedItems.Count > 0 && (bool)selectedHeroEquipment.equipedItems[0])
				{
					GameAnalyticsManager.MatchStartWithItem(ItemTemplate.ItemType.Helmet, selectedHeroEquipment.equipedItems[0].Id);
				}
				if (selectedHeroEquipment.equipedItems.Count > 1 && (bool)selectedHeroEquipment.equipedItems[1])
				{
					GameAnalyticsManager.MatchStartWithItem(ItemTemplate.ItemType.Other, selectedHeroEquipment.equipedItems[1].Id);
				}
				if (selectedHeroEquipment.equipedItems.Count > 2 && (bool)selectedHeroEquipment.equipedItems[2])
				{
					GameAnalyticsManager.MatchStartWithItem(ItemTemplate.ItemType.Weapon, selectedHeroEquipment.equipedItems[2].Id);
				}
			}
		}
		catch (UnityException)
		{
		}
	}

	public void TryFindMatch()
	{
		// No search is made once an opponent is in the room, the own room is full, or a match has
		// started.
		if (!allowConnections || ownRoomIsFull || _startedGame || PhotonNetwork.playerList.Length >= 2)
		{
			return;
		}
		nextCheckIn -= Time.deltaTime;
		if (nextCheckIn > 0f)
		{
			// The own room is left during the last 0.3 s before a search, and CheckOwnRoom won't
			// create a new one in that window, so the search runs without a room.
			if (nextCheckIn < 0.3f)
			{
				LeaveRoom();
			}
		}
		else if (PhotonNetwork.connectedAndReady && PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster && PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToGameserver && lobbyInfo != null)
		{
			// The next search follows 2 to 6 seconds later.
			nextCheckIn = Random.Range(2f, 6f);
			Hashtable expectedCustomRoomProperties = new Hashtable();
			// Over the first 10 s of search, the offset moves from optimalTarget to
			// maxDifForTarget. For example, with 500 trophies, optimalTarget (-50, 50) and
			// maxDifForTarget (-200, 200), after 5 s the offset is (-125, 125). That gives the
			// filter "C0 > 375 AND C0 < 625".
			Vector2 trophyWindow = new Vector2(GameData.GetInstance().playerData.trophies, GameData.GetInstance().playerData.trophies) + Vector2.Lerp(optimalTarget, maxDifForTarget, Mathf.Clamp01(searchDuration / 10f));
			string sqlLikeLobbyFilter = "C0 > " + (int)trophyWindow.x + " AND C0 < " + (int)trophyWindow.y;
			PhotonNetwork.GetCustomRoomList(lobbyInfo, sqlLikeLobbyFilter);
			// Allows the next room list update to join the first listed room.
			enableJoinFromUpdate = true;
			PhotonNetwork.JoinRandomRoom(expectedCustomRoomProperties, 2, MatchmakingMode.RandomMatching, lobbyInfo, sqlLikeLobbyFilter);
			// Keeps CheckOwnRoom from creating a room for 0.75 s while the join is pending.
			blockOwnRoomFor = 0.75f;
			// Keeps at least 0.7 s before the single-player fallback, so a pending join has time
			// to finish.
			if (startSinglePLayerIn < 0.7f)
			{
				startSinglePLayerIn = 0.7f;
			}
		}
	}

	private void JoinRoom(RoomInfo room)
	{
		isJoiningRoom = true;
		PhotonNetwork.room.IsOpen = false;
		PhotonNetwork.LeaveRoom();
		if (!PhotonNetwork.JoinRoom(room.Name))
		{
			isJoiningRoom = false;
			CheckOwnRoom();
		}
	}

	private void LeaveRoom()
	{
		// The room is closed before it is left so nobody joins during the leave. isJoiningRoom is
		// set and cleared within this same call.
		isJoiningRoom = true;
		if (PhotonNetwork.room != null)
		{
			PhotonNetwork.room.IsOpen = false;
			PhotonNetwork.LeaveRoom();
		}
		isJoiningRoom = false;
	}

	public void OnPhotonRandomJoinFailed()
	{
	}

	public void OnCreatedRoom()
	{
		creatingARoom = true;
	}

	public void OnJoinedRoom()
	{
		// Photon calls OnCreatedRoom before OnJoinedRoom for a room this client created, so this
		// log only fires for rooms that were joined.
		if (!creatingARoom)
		{
			UnityEngine.Debug.LogError("Found a room to join " + PhotonNetwork.room.Name);
		}
		creatingARoom = false;
	}

	private void OnPhotonPlayerConnected(PhotonPlayer player)
	{
	}

	public void OnJoinedLobby()
	{
	}

	public void OnConnectedToMaster()
	{
	}

	public void OnReceivedRoomListUpdate()
	{
		// Only the first update after a search may join, since the flag is cleared on every
		// update. blockOwnRoomFor keeps CheckOwnRoom from creating a room for 1 s while the join
		// is pending.
		if (PhotonNetwork.room == null && PhotonNetwork.GetRoomList().Length > 0 && enableJoinFromUpdate)
		{
			blockOwnRoomFor = 1f;
			UnityEngine.Debug.LogError("Joining Room " + PhotonNetwork.GetRoomList()[0].Name);
			PhotonNetwork.JoinRoom(PhotonNetwork.GetRoomList()[0].Name);
		}
		enableJoinFromUpdate = false;
	}
}
