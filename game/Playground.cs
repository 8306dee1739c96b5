/*
 * Runs one game of four-in-a-row on a 4x4x4 board as a Unity component that owns the board model,
 * the 64 field objects and the turn state. Start builds the board and the players, and every move
 * (click, network RPC or AI) ends in the board's SetField, whose FieldChanged event reaches
 * OnFieldChanged to redraw the cell, evaluate the game and pass the turn. Update runs the turn
 * timer, triggers AI moves and turns a finished or timed-out game into the summary screen. In a
 * uLink session the server applies and rebroadcasts moves, clients send theirs to the server, and
 * both sides agree on a replay through SummaryScreenRPC.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using _4Wins;

public class Playground : MonoBehaviour
{
	public enum AIDifficulty
	{
		Easy,
		Normal,
		Hard,
		Master
	}
	
	/// <summary>
	/// Edge length of the cubic board; the index helpers, field array size and scene layout all
	/// derive from it.
	/// </summary>
	public const int Dimensions = 4;
	
	public bool ShowFPS = true;
	public bool Player1_Human = true;
	public bool Player2_Human = false;
	public Transform VictoryScreen;
	public AIDifficulty AISetting = AIDifficulty.Normal;
	public bool GodMode = false;
	
	public GameObject FieldPrefab;
	
	public GameObject Player1Effect;
	public GameObject Player2Effect;
	
	public int MinAIMoveTime = 1;
	public int MaxAIMoveTime = 10;
	
	/// <summary>
	/// Seconds a player may take per turn; zero or less means no limit. Start overwrites it from
	/// GameSetup before the players are created.
	/// </summary>
	public int MaxTurnTime = 30;
	
	private IPlayField m_Field;
	
	private Player m_Player1;
	private Player m_Player2;
	private Player m_CurrentPlayer;
	/// <summary>
	/// The player on this device; null when neither player is human, which the scoring code treats
	/// as a spectator.
	/// </summary>
	private Player m_LocalPlayer;
	
	private DateTime m_GameStartTime;
	private TimeSpan m_GameTime;
	
	private DateTime m_TurnStartTime;
	private TimeSpan m_TurnTime;
	
	/// <summary>
	/// Seconds the AI waits before moving, drawn again after every move.
	/// </summary>
	private int m_AIMoveTime;
	
	public GameObject HighlightPlayer1;
	public GameObject HighlightPlayer2;
	
	public GameObject ReplayButton;
	
	/// <summary>
	/// Replay handshake flags: a rematch starts only when both are set, in a multiplayer game.
	/// </summary>
	private bool m_LocalPlayerReplay = false;
	private bool m_OtherPlayerReplay = false;
	
	/// <summary>
	/// Board index of the most recently set field, whose flare is turned off when the next field is
	/// set; -1 means none.
	/// </summary>
	private int m_LastField = -1;
	
	private GameObject[] m_Fields;
	
	System.Random m_Rand = new System.Random();
	
	private Player m_Winner;
	
	public GameObject NewAchievementPanel;
	public GameObject NewAchievementPrefab;
	
	/// <summary>
	/// Score at game start, compared in ShowSummaryScreen to detect a rank change.
	/// </summary>
	private ulong m_ScoreBeforeGame;
	private long m_AchievementsPtsThisGame;
	
	private GameState m_GameState;
	
	private int m_PointsWon;
	
	public GameObject NewRankPanel;
	public PlayerInfoBar PlayerInfo1;
	public PlayerInfoBar PlayerInfo2;
	
	public UILabel TurnTimeLabel;
	/// <summary>
	/// Original label color, restored when the remaining time climbs back above five seconds.
	/// </summary>
	private Color m_TurnTimeLabelColor;
	
	/// <summary>
	/// HighlightPlayer1 marks the local player and HighlightPlayer2 the other one, whichever of
	/// Player1 or Player2 each is; with no local player only the current player is stored.
	/// </summary>
	private void SetCurrentPlayer(Player player)
	{
		m_CurrentPlayer = player;
		if (player != null && m_LocalPlayer != null)
		{
			GameObject onObject;
			GameObject offObject;
			if (player.ID == m_LocalPlayer.ID)
			{
				onObject = HighlightPlayer1;
				offObject = HighlightPlayer2;
			}
			else
			{
				onObject = HighlightPlayer2;
				offObject = HighlightPlayer1;
			}
			
			if (offObject != null)
			{
				offObject.SetActiveRecursively(false);
			}
			
			if (onObject != null)
			{
				onObject.SetActiveRecursively(true);
			}
		}
	}
	
	/// <summary>
	/// Each network step has its own try block so a failing RPC still lets the disconnect run, and
	/// neither failure keeps the main menu from loading.
	/// </summary>
	internal void AbortGame()
	{
		try
		{
			if (this.GameState == GameState.Continue && uLink.Network.peerType != uLink.NetworkPeerType.Disconnected && 
				!GameSetup.Instance.SinglePlayer && this.LocalPlayer != null )
			{
				var nw = this.GetComponent<uLink.NetworkView>();
				if (nw != null)
				{
					nw.RPC("GameAborted", uLink.RPCMode.Others, (int)this.LocalPlayer.ID);
				}
			}
		}
		catch(Exception e)
		{
			Debug.Log("Failed to send GameAborted RPC with error: " + e.Message);
		}
		
		try
		{
			uLink.Network.Disconnect(10);
		}
		catch(Exception e)
		{
			Debug.Log("Network Disconnect failed with error: " + e.Message);
		}
		
		Application.LoadLevel("MainMenu");
	}
	
	[RPC]
	private void GameAborted(int aborter)
	{
		// A receiver whose ID differs from the aborter gets 10 points through OnConnectionLost, if
		// its game is still running.
		if (aborter != (int)this.LocalPlayer.ID)
		{
			OnConnectionLost(10);
		}
	}
	
	/// <summary>
	/// The loser starts the next game; without a winner the starter alternates. Reloading the
	/// current level runs Start again for a fresh board.
	/// </summary>
	internal void RestartGame()
	{
		if (m_Winner != null)
		{
			Player loser = (m_Winner.ID == m_Player1.ID) ? m_Player2 : m_Player1;
			GameSetup.Instance.Starter = loser.ID;
		}
		else
		{
			GameSetup.Instance.Starter = (GameSetup.Instance.Starter == Players.Player1) ? Players.Player2 : Players.Player1;
		}
			
		Application.LoadLevel(Application.loadedLevel);
	}
	
	internal void	Back()
	{
		if (!GameSetup.Instance.SinglePlayer && uLink.Network.status == uLink.NetworkStatus.Connected)
		{
			var nw = this.GetComponent<uLink.NetworkView>();
			if (nw != null)
			{
				// Arguments are (replay: false, back: true), so the other side hides its replay
				// button.
				nw.RPC("SummaryScreenRPC", uLink.RPCMode.Others, false, true);
			}
		}
	}
	
	/// <summary>
	/// Whichever side agrees second restarts: here if the other side already asked, otherwise in
	/// SummaryScreenRPC when its request arrives.
	/// </summary>
	internal void	Replay()
	{
		m_LocalPlayerReplay = true;
		
		if (!GameSetup.Instance.SinglePlayer)
		{
			var nw = this.GetComponent<uLink.NetworkView>();
			if (nw != null)
			{
				nw.RPC("SummaryScreenRPC", uLink.RPCMode.Others, true, false);
			}
		}
		
		if (GameSetup.Instance.SinglePlayer || m_OtherPlayerReplay)
		{
			RestartGame();
		}
	}
	
	[RPC]
	protected void SummaryScreenRPC(bool replay, bool back)
	{
		m_OtherPlayerReplay = replay;
		if (back)
		{
			if (ReplayButton != null)
			{
				ReplayButton.SetActiveRecursively(false);
			}
		}
		else if (replay)
		{
			// Both sides now want a rematch; otherwise the replay label turns green to show the
			// other player is waiting.
			if (m_LocalPlayerReplay)
			{
				RestartGame();
			}
			else if (ReplayButton != null)
			{
				var label = this.ReplayButton.transform.FindChild("Animation/UILabel");
				if (label != null)
				{
					var uiLabel = label.GetComponent<UILabel>();
					if (uiLabel != null)
					{
						uiLabel.color = Color.green;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Index = y*16 + x*4 + z; for example (x=1, y=2, z=3) gives 32 + 4 + 3 = 39.
	/// </summary>
	private static int IndexFromCoords(int x, int y, int z)
	{
		return y * Dimensions * Dimensions + x * Dimensions + z;
	}
	
	private static int IndexFromCoords(_4Wins.PlayFieldCoordinates coords)
	{
		return coords.Y * Dimensions * Dimensions + coords.X * Dimensions + coords.Z;
	}
	
	/// <summary>
	/// Inverse of IndexFromCoords: 39 gives y = 39/16 = 2, x = (39 % 16)/4 = 1, z = 39 - 32 - 4 =
	/// 3.
	/// </summary>
	private static _4Wins.PlayFieldCoordinates CoordsFromIndex(int Index)
	{
		int divider = Dimensions * Dimensions;
		
		int y = (Index / divider);
		int x = (Index % divider) / Dimensions;
		int z = Index - (y * divider) - (x * Dimensions);
		
		return new PlayFieldCoordinates(x, y, z);
	}
	
	internal IPlayField Playfield
	{
		get
		{
			return m_Field;
		}
	}
	
	internal Player Winner
	{
		get
		{
			return m_Winner;
		}
	}
	
	internal Player LocalPlayer
	{
		get
		{
			return m_LocalPlayer;
		}
	}
	
	internal Player OtherPlayer
	{
		get
		{
			// Throws if there is no local player, because m_LocalPlayer is dereferenced.
			return (m_LocalPlayer.ID == m_Player1.ID) ? m_Player2 : m_Player1;
		}
	}
	
	internal _4Wins.GameState GameState
	{
		get
		{
			return m_GameState;
		}
	}
	
	internal TimeSpan GameTime
	{
		get
		{
			return m_GameTime;
		}
	}

	internal TimeSpan TurnTime
	{
		get
		{
			return m_TurnTime;
		}
	}
	
	internal int FieldCount
	{
		get
		{
			return m_Field.FieldCount;
		}
	}
	
	internal int PlayedFields
	{
		get
		{
			return m_Field.PlayedFields;
		}
	}
	
	/// <summary>
	/// Achievement points are summed for the summary screen before any UI work, so they count even
	/// when the panel objects are missing.
	/// </summary>
	private void HandleAchievementGranted(ref Achievements.Achievement achievement)
	{
		m_AchievementsPtsThisGame += achievement.Points;
		
		if (NewAchievementPanel != null && NewAchievementPrefab != null)
		{
			var grid = NewAchievementPanel.transform.FindChild("Panel - NEW ACHIVEMENT");
			if (grid != null)
			{
				// Removes faded entries (label alpha below 1) from the front of the grid and stops
				// at the first fully opaque one. Unparenting takes the child out of the grid at
				// once, while Destroy only takes effect later, so i-- revisits the index the next
				// child has moved into.
				for (int i = 0; i <  grid.childCount; i++)
				{
					Transform child = grid.GetChild(i);
					if (child != null)
					{
						var labelTransform = child.transform.FindChild("Description");
						if (labelTransform != null)
						{
							var label = labelTransform.GetComponent<UILabel>();
							if (label != null && label.color.a < 1.0f)
							{
								child.parent = null;
								GameObject.Destroy(child.gameObject);
								i--;
								continue;
							}
						}
					}
					break;
				}

				
				GameObject newAchievement = Instantiate(NewAchievementPrefab) as GameObject;
				if (newAchievement != null)
				{
					var nameTransform = newAchievement.transform.FindChild("Description");
					if (nameTransform != null)
					{
						var uiName = nameTransform.GetComponent<UILabel>();
						if (uiName != null)
						{
							uiName.text = achievement.DisplayName;
						}
					}
					
					var ptsTransform = newAchievement.transform.FindChild("Points");
					if (ptsTransform != null)
					{
						var uiPts = ptsTransform.GetComponent<UILabel>();
						if (uiPts != null)
						{
							uiPts.text = achievement.Points.ToString();
						}
					}
					
					// Parenting to the grid and calling Reposition makes the table lay the new
					// entry out with the ones that remain.
					newAchievement.transform.parent = grid;
					
					var table = grid.GetComponent<UITable>();
					if (table != null)
					{
						table.Reposition();
					}
					
					NewAchievementPanel.SetActiveRecursively(true);
				}
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// ResetPlayground must run before CreatePlayers and the first move, since it creates the
		// board model and hooks FieldChanged.
		GameSettings.ApplyToScene();
		
		// best practice: remember the score before the game to discover difference.
		m_ScoreBeforeGame = PlayerData.Instance.Score;
		
		m_GameState = GameState.Continue;
		
		ResetPlayground();
		CreatePlayers();
		
		// The turn clock starts with the game clock, so the first turn is timed from scene start.
		m_GameStartTime = DateTime.UtcNow;
		m_TurnStartTime = m_GameStartTime;
		
		Application.targetFrameRate = 30;
		
		// Unsubscribed in OnDestroy so a reloaded scene leaves no handler on the destroyed
		// component.
		Achievements.AchievementGranted += HandleAchievementGranted;

		// Runs after CreatePlayers, so it sees the turn time from GameSetup; a limit of zero or
		// less shows a greyed "00".
		if (TurnTimeLabel != null)
		{
			m_TurnTimeLabelColor = TurnTimeLabel.color;
			if (MaxTurnTime <= 0)
			{
				TurnTimeLabel.text = "00";
				TurnTimeLabel.color = new Color(0.5f, 0.5f, 0.5f, 0.75f);
			}
		}

		if (uLink.Network.status != uLink.NetworkStatus.Disconnected)
		{
			Achievements.GrantFirstOnlineGame();
		}
	}
	
	void OnDestroy()
	{
		Achievements.AchievementGranted -= HandleAchievementGranted;
	}
	
	void CreatePlayers()
	{
		
		AISetting = GameSetup.Instance.AIDifficulty;
		MaxTurnTime = GameSetup.Instance.TurnTime;
		
		Debug.Log(String.Format("Starting game with {0} AI and {1} turn time", AISetting, MaxTurnTime));
			
		// The server is always Player1 and a connected client Player2, and both players are human
		// in a network game.
		if (uLink.Network.isServer)
		{
			m_Player1 = new PlayerHuman(Players.Player1);
			m_Player2 = new PlayerHuman(Players.Player2);
			
			m_LocalPlayer = m_Player1;
		}
		else if (uLink.Network.isClient && uLink.Network.status == uLink.NetworkStatus.Connected)
		{
			m_Player1 = new PlayerHuman(Players.Player1);
			m_Player2 = new PlayerHuman(Players.Player2);
			
			m_LocalPlayer = m_Player2;
		}
		else
		{
			float level;
			if (this.AISetting == AIDifficulty.Easy)
			{
				// AI would win not often
				level = 0.5f;
			}
			else if (this.AISetting == AIDifficulty.Hard || this.AISetting == AIDifficulty.Master)
			{
				// AI will play perfect
				level = 1.0f;
			}
			else
			{
				// default value is 0.75
				level = 0.75f;
			}
			
			// Only Master passes true here; Hard and Master share the level 1.0.
			bool luck = this.AISetting == AIDifficulty.Master;
			
			if (Player1_Human)
			{
				m_Player1 = new PlayerHuman(Players.Player1);
				m_LocalPlayer = m_Player1;
			}
			else
			{
				m_Player1 = new PlayerAI(Players.Player1, 4, level, luck);
			}
			
			// If both players are human the local player ends up as Player2; if neither is, it
			// stays null.
			if (Player2_Human)
			{
				m_Player2 = new PlayerHuman(Players.Player2);
				m_LocalPlayer = m_Player2;
			}
			else
			{
				m_Player2 = new PlayerAI(Players.Player2, 4, level, luck);
			}
		}
		
		// Games played are counted only when someone on this device takes part.
		if (m_LocalPlayer != null)
		{
			PlayerData.Instance.IncGamesPlayed();
		}

		SetCurrentPlayer(GameSetup.Instance.Starter == Players.Player1 ? m_Player1 : m_Player2);
		
		// delete winner
		m_Winner = null;
	}
	
	void ResetPlayground()
	{
		m_LastField = -1;
		
		// A new board model per game; its FieldChanged event is how every move reaches the scene.
		m_Field = new PlayField3D(Dimensions);
		m_Field.FieldChanged += OnFieldChanged;
		
		m_Fields = new GameObject[Dimensions * Dimensions * Dimensions];

		var parent = this.gameObject;
		// (4-1)*4/2 = 6, so with spacing 4 the cells sit at -6, -2, 2 and 6 on each axis, centred
		// on the parent.
		int halfDimensions = (Dimensions - 1) * Dimensions / 2;
		
		// create a 4x4x4 playfield 
		for (int y = 0; y < Dimensions; y++)
		{
			for (int x = 0; x < Dimensions; x++)
			{
				for (int z = 0; z < Dimensions; z++)
				{
					int index = IndexFromCoords(x, y, z);
					var coords = CoordsFromIndex(index);
					
					// Round-trip check that the two index helpers agree; a mismatch is only
					// logged.
					int convertedIndex = IndexFromCoords(coords);
					if (index != convertedIndex)
					{
						Debug.LogError(String.Format("index invalid! {0} -> {1} -> {2}", index, coords, convertedIndex));
					}
				
					// create field
					var position = new Vector3(-halfDimensions+x * 4, -halfDimensions + y * 4, -halfDimensions + z * 4);
					var newField = (GameObject)GameObject.Instantiate( FieldPrefab, position, Quaternion.identity);
					newField.name = String.Format("Field_{0}{1}{2}", x, y, z);
					newField.transform.parent = parent.transform;
					
					FieldScript script = newField.GetComponent<FieldScript>();
					script.SetCoords(coords);
					
					m_Fields[index] = newField;
				}
			}
		}
	}

	internal void OnFieldClicked(PlayFieldCoordinates coords)
	{
		// The server applies its own moves directly, and the board event then rebroadcasts them.
		if (uLink.Network.isServer)
		{
			if (m_LocalPlayer.ID == m_CurrentPlayer.ID)
			{
				SetField(coords, m_CurrentPlayer.ID);
			}
		}
		else if (uLink.Network.isClient && uLink.Network.status == uLink.NetworkStatus.Connected)
		{
			if (m_LocalPlayer.ID == m_CurrentPlayer.ID)
			{
				var nw = this.GetComponent<uLink.NetworkView>();
				
				// At most one move request per second reaches the server; m_LastRPCSent starts at
				// the time the component is created.
				var timeSinceLastRPCSent = DateTime.UtcNow.Subtract(m_LastRPCSent);
				if (timeSinceLastRPCSent.TotalSeconds >= 1)
				{
					// Rate limit for this RPC. A client could easily DoS a server.
					nw.RPC("SetFieldRPC", uLink.RPCMode.Server, coords.X, coords.Y, coords.Z, (int)m_CurrentPlayer.ID);
					m_LastRPCSent = DateTime.UtcNow;
				}
			}
		}
		else
		{
			// Offline, clicks during an AI turn are ignored.
			if (m_CurrentPlayer.IsHuman)
			{
				SetField(coords, m_CurrentPlayer.ID);
			}
		}
	}

	private void PlayEffect(Player player, GameObject field, bool enableSound = true)
	{
		// Player1Effect is chosen for Player1 and Player2Effect for Player2, independent of who is
		// local.
		var prefab = player.ID == m_Player1.ID ? Player1Effect : Player2Effect;
		GameObject effect = Instantiate(prefab, field.transform.position, Quaternion.identity) as GameObject;
		
		if (!enableSound && effect != null)
		{
			effect.audio.enabled = false;
		}			
	}
	
	/// <summary>
	/// Server-side entry for a client's move. It is dropped if a coordinate lies outside 0 to 3,
	/// the game is over, or the sender is not the current player.
	/// </summary>
	[RPC]
	protected void SetFieldRPC(int x, int y, int z, int playerID)
	{
		if (!IsInRange(x) || !IsInRange(y) || !IsInRange(z))
		{
			return;
		}
		
		if (m_GameState != GameState.Continue || m_CurrentPlayer == null || (int)m_CurrentPlayer.ID != playerID)
		{
			return;
		}
		
		// the local player sets fields directly, remote moves are only valid on the remote player's turn
		if (m_LocalPlayer != null && m_CurrentPlayer.ID == m_LocalPlayer.ID)
		{
			return;
		}
		
		this.SetField(new PlayFieldCoordinates(x, y, z), (Players)playerID);
	}
	
	private static bool IsInRange(int value)
	{
		return value >= 0 && value < Dimensions;
	}
	
	/// <summary>
	/// A click on an occupied cell is ignored, and the turn does not change.
	/// </summary>
	private void SetField(PlayFieldCoordinates coords, Players playerID)
	{
		try
		{
			m_Field.SetField(coords, playerID);
		}
		catch(FieldNotEmptyException)
		{
		}
	}

	/// <summary>
	/// Runs on clients with the server's broadcast: state 1 means Player1, any other value Player2.
	/// The field is set first, so OnFieldChanged still sees the mover as current, and only then
	/// does the turn pass, because clients skip that switch in OnFieldChanged.
	/// </summary>
	[RPC]
	protected void UpdateFieldRPC(int x, int y, int z, int state)
	{
		var player = (state == 1) ? Players.Player1 : Players.Player2;

		m_Field.SetField(new PlayFieldCoordinates(x, y, z), player);
		
		SetCurrentPlayer( (player == m_Player1.ID) ? m_Player2 : m_Player1 );
	}
	
	private void OnFieldChanged(object sender, PlayFieldCoordinates coords, FieldState state)
	{
		int index = IndexFromCoords(coords);
		GameObject o = m_Fields[index];
		
		// remember field Script and set the state of the field
		FieldScript field = o.GetComponent<FieldScript>();
		field.SetField(state);

		// Only the newest field keeps its flare.
		if (m_LastField >= 0)
		{
			// disable flare of last set field
			GameObject lf = m_Fields[m_LastField];
			FieldScript lastfield = lf.GetComponent<FieldScript>();
			lastfield.TurnOffFlare();
		}

		m_LastField = index;

		if (uLink.Network.isServer && this.GetComponent<uLink.NetworkView>())
		{
			this.GetComponent<uLink.NetworkView>()
				.RPC("UpdateFieldRPC", uLink.RPCMode.Others, coords.X, coords.Y, coords.Z, (int)state);
		}
		
		if (m_CurrentPlayer.IsHuman)
		{
			// Field-set achievements count only for a human move made on this device, or for any
			// human move when there is no local player.
			if (m_LocalPlayer == null || m_CurrentPlayer.ID == m_LocalPlayer.ID)
			{
				Achievements.OnFieldSet();
			}
		}

		// In GodMode any human move wins outright instead of evaluating the board.
		if (GodMode && m_CurrentPlayer.IsHuman)
		{
			m_GameState = (m_CurrentPlayer.ID == Players.Player1) ? GameState.Player1Won : GameState.Player2Won; 
		}
		else
		{
			m_GameState = m_Field.Evaluate();
		}
		
		if (m_GameState == GameState.Player1Won)
		{
			OnWin(m_Player1, coords);
		}
		else if (m_GameState == GameState.Player2Won)
		{
			OnWin(m_Player2, coords);
		}
		else if (m_GameState == GameState.Continue)
		{
			PlayEffect(m_CurrentPlayer, o);
			
			// Clients receive the turn change through UpdateFieldRPC instead.
			if (!uLink.Network.isClient)
			{
				SetCurrentPlayer(m_CurrentPlayer.ID == m_Player1.ID ? m_Player2 : m_Player1);
			}
			
			m_TurnStartTime = DateTime.UtcNow;
			// Random.Next excludes the upper bound, so with 1 and 10 the AI waits 1 to 9 seconds.
			m_AIMoveTime = m_Rand.Next(MinAIMoveTime, MaxAIMoveTime);
		}
	}
	
	public int PointsWon
	{
		get
		{
			return m_PointsWon;
		}
	}
	
	private void OnTimeout()
	{
		m_PointsWon = 0;
		
		// we're offline, the host will send correct values
		if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected)
		{
			// The player who ran out of time loses; points go to the local player only when it is
			// the winner.
			m_Winner = (m_CurrentPlayer.ID == m_Player1.ID ? m_Player2 : m_Player1);
			if (m_LocalPlayer != null && m_Winner.ID == m_LocalPlayer.ID)
			{
				m_PointsWon = ComputeResults.GetPointsForTimeout();
				PlayerData.Instance.AddScore((ulong)m_PointsWon);
			}
			
			if (m_LocalPlayer != null)
			{
				Player otherPlayer = (m_LocalPlayer.ID == m_Player1.ID ? m_Player2 : m_Player1);
				Achievements.CheckForAchievements(this, m_Winner, m_LocalPlayer, otherPlayer);
			}
		}
	}
	
	private void OnWin(Player winner, PlayFieldCoordinates coords)
	{
		// Points are decided first, then stored, then the winner is set before HighlightLine,
		// which plays its effect for m_Winner.
		bool localPlayerHasWon = winner != null && m_LocalPlayer != null && winner.ID == m_LocalPlayer.ID;
		Debug.Log("Local player won? " + localPlayerHasWon);
		
		if (m_LocalPlayer == null)
		{
			// spectators get no points.
			m_PointsWon = 0;
		}
		else if (uLink.Network.peerType == uLink.NetworkPeerType.Disconnected) // we're offline
		{
			if (winner != null && winner.IsHuman)
			{
				m_PointsWon = ComputeResults.ComputeSinglePlayer(this, PlayerData.Instance.Score);
			}
			else if (winner != null) // loss
			{
				m_PointsWon = ComputeResults.GetSinglePlayerLoserPts();
			}
			else
			{
				m_PointsWon = 0; // draw
			}
		}
		else
		{
			// Online both sides' points come from one calculation, and this device keeps the share
			// of its own player.
			int localPlayerPtsWon;
			int otherPlayerPtsWon;
			ComputeResults.ComputeMultiPlayer(this, out localPlayerPtsWon, out otherPlayerPtsWon);
			
			if (localPlayerHasWon)
			{
				m_PointsWon = localPlayerPtsWon;
			}
			else if (m_LocalPlayer != null)
			{
				// doesnt matter if drawn or lost, because player doesnt get achievements in a draw
				m_PointsWon = otherPlayerPtsWon;
			}
			else
			{
				m_PointsWon = 0;
			}
		}
		
		// add the computed points
		if (m_PointsWon > 0)
		{
			PlayerData.Instance.AddScore((ulong)m_PointsWon);
		}
					
		m_Winner = winner;
		
		HighlightLine(winner, coords);

		if (m_LocalPlayer != null)
		{
			// A loss is counted as lost; a null winner is handled as a draw; a local win is
			// recorded after the achievement check.
			if (winner != null && !localPlayerHasWon)
			{
				PlayerData.Instance.IncGamesLost();
			}
			else if (winner == null) // drawn
			{
				PlayerData.Instance.OnGameNotWon();
			}
		
			Player otherPlayer = (m_LocalPlayer.ID == m_Player1.ID ? m_Player2 : m_Player1);
			Achievements.CheckForAchievements(this, winner, m_LocalPlayer, otherPlayer);
		
			if (localPlayerHasWon)
			{
				PlayerData.Instance.OnGameWon(AISetting, MaxTurnTime);
			}
		}
		
		OnGameStop();
	}

	/// <summary>
	/// Disabling every field collider stops further hit tests from reaching the board.
	/// </summary>
	void OnGameStop()
	{
		foreach(GameObject field in m_Fields)
		{
			field.collider.enabled = false;
		}
	}
	
	private void HighlightLine(Player winner, PlayFieldCoordinates coords)
	{
		List<int> indices = new List<int>();
		List<Line> list = m_Field.FindWinningLines();
		
		foreach(var line in list)
		{
			for (int i = 0; i < Dimensions; i++)
			{
				PlayFieldCoordinates newCoordinates = line[i];
				int index = IndexFromCoords(newCoordinates);
				
				if (indices.Contains(index) == false)
				{
					indices.Add(index);
				}
			}
		}

		bool first = true;
		foreach(int index in indices)
		{
			GameObject o = m_Fields[index];
			
			// Only the first effect keeps its sound, so a win plays one sound however many cells
			// light up.
			PlayEffect(m_Winner, o, first);			
			first = false;
			
			FieldScript field = o.GetComponent<FieldScript>();
			field.ShowFlare();
		}
	}
	
	private void ShowSummaryScreen()
	{
		Achievements.Cheat();
		
		var summaryScreen = this.GetComponent<SummaryScreen>();
		if (summaryScreen != null)
		{
			summaryScreen.SetGameResultAndShow(this, m_AchievementsPtsThisGame);
		}
		
		if (this.animation != null)
		{
			this.animation.Play("Playground_Summary_Rotate");
		}
		
		if (HighlightPlayer1 != null)
		{
			HighlightPlayer1.SetActiveRecursively(false);
		}
		if (HighlightPlayer2 != null)
		{
			HighlightPlayer2.SetActiveRecursively(false);
		}
		
		if (PlayerInfo1 != null)
		{
			PlayerInfo1.UpdateScoreAndRank();
		}
		
		if (PlayerInfo2 != null)
		{
			PlayerInfo2.UpdateScoreAndRank();
		}
		
		if (NewRankPanel != null)
		{
			// The new-rank panel appears only when the score gained this game crossed a rank
			// boundary.
			var rankBefore = ComputeResults.RankFromPoints(m_ScoreBeforeGame);
			var rankNow = ComputeResults.RankFromPoints(PlayerData.Instance.Score);
			
			if (rankBefore != rankNow)
			{
				NewRankPanel.SetActiveRecursively(true);
			}
		}
		
		UpdateStats();
	}
	
	private void UpdateStats()
	{
		try
		{
			if (LobbyClient.Instance != null)
			{	
				var playerData = PlayerData.Instance;
				// Values are narrowed to the types this call takes.
				LobbyClient.Instance.UpdateStats(
					(ulong)playerData.TotalPlayTime, 
					(uint)playerData.GamesPlayed, 
					(uint)playerData.GamesWon, 
					(uint)playerData.GamesLost, 
					(uint)playerData.StonesPlaced,
					(short)playerData.AvailableTurnTime,
					(short)playerData.AvailableAI);
			}
		}
		catch(Exception ex)
		{
			Debug.LogError("UpdateStats failed with error: " + ex.Message);
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		// While the game runs, a result set by OnFieldChanged is turned into the summary screen on
		// the next frame and the state becomes Stop, so this happens once.
		if (m_GameState == GameState.Continue)
		{
			m_TurnTime = DateTime.UtcNow.Subtract(m_TurnStartTime);
			
			if (MaxTurnTime > 0 && TurnTimeLabel != null)
			{
				// Example: a 30-second limit after 26.3 seconds leaves 3.7 seconds, shown as "03"
				// in red; negative remainders show "00".
				var remainingTime = TimeSpan.FromMilliseconds(MaxTurnTime * 1000 - TurnTime.TotalMilliseconds);
				
				int secs = remainingTime.Seconds >= 0 ? remainingTime.Seconds : 0;
				this.TurnTimeLabel.text = String.Format("{0:D2}", secs );
				
				if (secs <= 5)
				{
					this.TurnTimeLabel.color = Color.red;
				}
				else
				{
					this.TurnTimeLabel.color = m_TurnTimeLabelColor;
				}
			}

			// The AI moves once the turn has lasted at least the randomly drawn delay.
			if (!m_CurrentPlayer.IsHuman && m_TurnTime.TotalSeconds >= m_AIMoveTime)
			{
				m_CurrentPlayer.Move(m_Field);
			}
			
			if (MaxTurnTime == 0 || m_TurnTime.TotalSeconds <= MaxTurnTime)
			{
				// When a player doesn't set a field for too long a turn is
				// considered lost. We must therefore not update the game time
				// so it doesn't reflect the same time again if game continues
				m_GameTime = DateTime.UtcNow.Subtract(m_GameStartTime);
			}
		}
		else if (m_GameState != GameState.Stop)
		{
			ShowSummaryScreen();

			m_GameState = GameState.Stop;
		}

		// Turn timeout evaluation
		if (m_GameState != GameState.Stop && MaxTurnTime > 0 && m_TurnTime.TotalSeconds > MaxTurnTime)
        {
            // Current player loosed because it was too slow.
			// At this point the timespan is inaccurate (it reflects the time since the player loosed the game).
			// Therefore replace it with the max time that a player can think without loosing.
			m_TurnTime = TimeSpan.FromSeconds(MaxTurnTime);
			
			OnTimeout();
			
			ShowSummaryScreen();
			
			m_GameState = GameState.Stop;
			
			OnGameStop();
        }
	}
	
	/// <summary>
	/// Only a running game is ended and credited; pts reach the score only with a local player. The
	/// replay button is hidden in every case.
	/// </summary>
	private void OnConnectionLost(int pts)
	{
		if (m_GameState == GameState.Continue)
		{
			m_PointsWon = pts;
			
			if (pts > 0 && m_LocalPlayer != null)
			{
				PlayerData.Instance.AddScore((ulong)pts);
			}
			
			ShowSummaryScreen();
			
			m_GameState = GameState.Stop;
			
			OnGameStop();
		}
		
		// Summary screen will reinit connection so there is 
		// no more connection we could play
		if (ReplayButton != null)
		{
			ReplayButton.SetActiveRecursively(false);
		}			
	}
	
	void uLink_OnPlayerDisconnected(uLink.NetworkPlayer player)
	{
		Debug.Log("uLink_OnPlayerDisconnected: " + player);
		
		// Clean up any "stale" RPCs and network "Instantiates" that came from the disconnected player. 
		uLink.Network.RemoveRPCs(player);
		
		OnConnectionLost(0);
	}
	
    // Called on the CLIENT when disconnected from the server
	// info tells us how we got disconnected.
    void uLink_OnDisconnectedFromServer(uLink.NetworkDisconnection info)
	{
        if( info == uLink.NetworkDisconnection.LostConnection )
		{
            Debug.Log("Lost connection to the server");
		}
        else
		{
            Debug.Log("Successfully diconnected from the server");
		}
		
		// A client loses its game when the connection to the server ends, whatever the reason.
		OnConnectionLost(0);
    }

    // Called on the SERVER when the server is uninitialized (stopped)
    void uLink_OnServerUninitialized(uLink.NetworkDisconnection info)
	{
        if(info == uLink.NetworkDisconnection.LostConnection)
		{
            Debug.Log("Lost connection to the server");
		}
        else
		{
            Debug.Log("Successfully diconnected from the server");
		}
		
		OnConnectionLost(0);
    }
	
	/// <summary>
	/// Time of the last move request sent to the server, used for the one-second limit in
	/// OnFieldClicked.
	/// </summary>
	private DateTime m_LastRPCSent = DateTime.UtcNow;
	
    void FixedUpdate()
    {
		 // Click detection runs on each physics step and hands the playground to
		 // ClickableFieldScript.
		 ClickableFieldScript.DoHitTest(this);
    }
}
