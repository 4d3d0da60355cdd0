/*
 * Runs the player profile screens with immediate-mode GUI in two modes: a table for loading,
 * creating or deleting saved profiles, and an editor showing a profile's history, name and
 * difficulty, plus a car picker with an orbiting preview camera. Awake caches the game manager
 * singleton and the selected car index. OnGUI scales a 1920x1280 layout to the screen and draws
 * the view for DisplayMode, and buttons in each view switch DisplayMode to the other. The preview
 * car is created lazily inside the edit view and destroyed whenever the selection or profile
 * changes, while Update orbits InsetCamera around it. Leaving the editor goes through
 * LoadingScene, and a saving notice is shown from then on.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public enum GI_GUIProfileDisplayMode
{
	EditProfile,
	LoadCreateProfile,
}

public class GI_ProfileGUIManager : MonoBehaviour 
{
	#region /***** PUBLIC VARIABLES AND PROPERTIES *****/
	// GUI
	public GI_GUIProfileDisplayMode DisplayMode;
	public GUISkin MySkin;
	public Texture2D BackgroundTexture;
	public Texture2D HeaderGraphic;

	// BADGES
	public Texture2D Completed;
	public Texture2D GoldCup;
	public Texture2D SilverCup;
	public Texture2D BronzeCup;

	// CAR PREVIEW (DISPLAY ONLY)
	public Camera InsetCamera;
	public Texture2D StatsBarTexture;
	#endregion



	#region /***** PRIVATE VARIABLES AND PROPERTIES *****/
	/// <summary>
	/// Orbit angle in degrees, kept between 0 and 360 by Update; OrbitSpeed is in degrees per
	/// second, so at 15 one lap takes 24 seconds.
	/// </summary>
	private float OrbitAngle;
	public float OrbitSpeed = 15.0f;
	/// <summary>
	/// Preview camera offset in the car's local space: x becomes the local z component and y the
	/// local height.
	/// </summary>
	public Vector2 CameraOffset = new Vector2(-4.0f, -2.0f);
	public Vector3 LookAtOffset = new Vector3(0.0f, 0.3f, 0.0f);

	private GI_GameManager GameManager;
	private string LastButtonPressed = string.Empty;
	/// <summary>
	/// Set by the Back button; while true the edit view shows the saving notice instead of its
	/// controls, and the load view hides its table and buttons.
	/// </summary>
	private bool LoadingScene = false;
	
	// CALCULATIONS
	private float Offset = 0.0f;
	/// <summary>
	/// Horizontal and vertical GUI scale factors from the last OnGUI pass; the edit view reuses
	/// them to place InsetCamera in screen pixels.
	/// </summary>
	private float rx = 0.0f;
	private float ry = 0.0f;

	// CAR PREVIEW
	private GameObject PlayerPrefab;
	/// <summary>
	/// Car component of the preview instance; it stays null until a preview exists, which leaves
	/// the stats bars empty.
	/// </summary>
	private Car PlayerCarScript;
	private int CurrentlySelectedCar;
	/// <summary>
	/// Top speeds in mph and grip values that map to an empty and a full stats bar; ratings outside
	/// these ranges are clamped.
	/// </summary>
	public float MaximumCarSpeed = 200.0f;
	public float MinimumCarSpeed = 130.0f;
	public float MaximumCarGrip = 9.0f;
	public float MinimumCarGrip = 1.0f;

	// PROFILE SELECTION
	private List<GI_PlayerProfile> PlayerProfiles = new List<GI_PlayerProfile>();
	private Vector2 ScrollPos = Vector2.zero;
	#endregion



	#region /***** MONOBEHAVIOR EVENT FUNCTIONS *****/
	private void Awake()
	{
		// The manager may be missing, so the uses below check for it. The profile list is read
		// only in load mode; otherwise it stays empty until Change Profile refills it.
		this.GameManager = GI_GameManager.Instance;
		this.LoadingScene = false;

		if (this.GameManager != null)
		{
			this.CurrentlySelectedCar = this.GameManager.GetCurrentPlayerPrefabIndex();

			if (this.DisplayMode == GI_GUIProfileDisplayMode.LoadCreateProfile)
			{
				this.PlayerProfiles = this.GameManager.GetProfileDirectoryInfo();
			}
		}
	}

	// Update is called once per frame
	private void Update () 
	{
		// Runs only while a preview car exists. The camera is placed from the car's transform each
		// frame, so RotateAround applies the whole accumulated OrbitAngle and does not add to the
		// previous frame's turn.
		if (this.DisplayMode == GI_GUIProfileDisplayMode.EditProfile && InsetCamera != null && PlayerPrefab != null)
		{
			// TURN THE CAMRA AROUND THE CAR
			this.OrbitAngle += (this.OrbitSpeed) * Time.deltaTime;
			if (this.OrbitAngle > 360.0f)
			{
				this.OrbitAngle -= 360.0f;
			}
			else if (this.OrbitAngle < 0.0f)
			{
				this.OrbitAngle += 360.0f;
			}

			Vector3 RotatedVector = PlayerPrefab.transform.TransformDirection(new Vector3(0.0f, this.CameraOffset.y, this.CameraOffset.x));

			InsetCamera.transform.position = PlayerPrefab.transform.position + RotatedVector;

			// ROTATE THE CAMERAS POSITION AROUND THE CAR
			InsetCamera.transform.RotateAround(PlayerPrefab.transform.position, Vector3.up, this.OrbitAngle);

			// AIM THE CAMERA AT THE CAR
			Quaternion qTemp = new Quaternion();
			// Aims at a point raised by LookAtOffset above the car's pivot, not at the pivot
			// itself.
			qTemp.SetLookRotation((PlayerPrefab.transform.position + this.LookAtOffset) - InsetCamera.transform.position);
			InsetCamera.transform.rotation = qTemp;
		}
	}
	#endregion



	#region /***** GUI FUNCTIONS *****/
	private void OnGUI()
	{
		Screen.showCursor = true;
		GUI.skin = this.MySkin;

		// The GUI is laid out on a 1920x1280 canvas scaled to the screen width; at 1280x720 the
		// basis height is 853.3, so Offset is -66.7 and the background overflows vertically.
		float BasisHeight = 1280.0f * (Screen.width / 1920.0f);
		Offset = (Screen.height - BasisHeight) / 2.0f;

		if (this.BackgroundTexture)
		{
			Rect TextRect = new Rect(0, this.Offset, Screen.width, BasisHeight);

			GUI.DrawTexture(TextRect, this.BackgroundTexture);
		}

		this.rx = Screen.width / 1920.0f;
		// When the screen is taller than 3:2 (Offset >= 0), both axes use the width ratio and the
		// layout is pushed down by Offset. When it is wider, the height ratio squeezes the layout
		// vertically to fit; for example, 1280x720 gives rx 0.667 and ry 0.5625.
		if (Offset >= 0)
		{
			this.ry = (Screen.width / 1920.0f);
		}
		else
		{
			this.ry = (Screen.height / 1280.0f);
		}

		Matrix4x4 oldMatrix = GUI.matrix;
		// All coordinates below are on the 1920x1280 canvas; the old matrix is restored afterwards
		// so later GUI drawing is unaffected.
		GUI.matrix = Matrix4x4.TRS(new Vector3(0.0f, Mathf.Max(this.Offset, 0.0f), 0.0f), Quaternion.identity, new Vector3(this.rx, this.ry, 1.0f));

		// DETERMINE WHAT SECTION IS DISPLAYED
		switch (this.DisplayMode)
		{
		case GI_GUIProfileDisplayMode.EditProfile:
			this.ShowEditPlayerProfile();
			break;
		case GI_GUIProfileDisplayMode.LoadCreateProfile:
			this.ShowLoadCreatePlayerProfile();
			break;
		default:
			break;
		}

		GUI.matrix = oldMatrix;
	}

	/// <summary>
	/// Draws the profile table: headers, one scrolling row per entry in PlayerProfiles, then the
	/// create, delete and view buttons, with the footer shown even while LoadingScene is set.
	/// </summary>
	private void ShowLoadCreatePlayerProfile()
	{
		float HeaderHeight = 80.0f;
		float YPosition = 40.0f;

		// DRAW GRAPHIC
		if (this.HeaderGraphic)
		{
			// Header is drawn 950 units wide with its aspect ratio kept.
			HeaderHeight = 950 * (((float)this.HeaderGraphic.height) / this.HeaderGraphic.width);
			GUI.DrawTexture(new Rect(0.0f, YPosition, 950, HeaderHeight), HeaderGraphic);
		}

		// YPosition is the running vertical cursor, starting below the header plus a 40-unit gap.
		YPosition += (HeaderHeight + 40.0f);

		if (!this.LoadingScene)
		{
			GUI.Box(new Rect(500.0f, YPosition, 332.0f, 80.0f), "Seasons", "Table Header");
			GUI.Box(new Rect(835.0f, YPosition, 332.0f, 80.0f), "Tournaments", "Table Header");
			GUI.Box(new Rect(1169.0f, YPosition, 332.0f, 80.0f), "Races", "Table Header");

			YPosition += 80.0f;
			GUI.Box(new Rect(60.0f, YPosition, 1800.0f, 505.0f), string.Empty);
			GUI.Box(new Rect(60.0f, YPosition + 505.0f, 1800.0f, 40.0f), "Select a profile to load from the above list.");

			GUI.Label(new Rect(60.0f, YPosition, 285.0f, 50.0f), "Driver's Name", "Profile List Header");
			GUI.Label(new Rect(340.0f, YPosition, 155.0f, 50.0f), "Difficulty", "Profile List Header");

			// Used only as a row of cup icons over the nine medal columns, each 111 units wide
			// under the three 332-wide group headers; its returned selection is discarded.
			GUI.SelectionGrid(new Rect(500.0f, YPosition, 1000.0f, 50.0f),
				0, //selected,
				new GUIContent[]
				{
					new GUIContent(this.GoldCup),
					new GUIContent(this.SilverCup),
					new GUIContent(this.BronzeCup),
					new GUIContent(this.GoldCup),
					new GUIContent(this.SilverCup),
					new GUIContent(this.BronzeCup),
					new GUIContent(this.GoldCup),
					new GUIContent(this.SilverCup),
					new GUIContent(this.BronzeCup),
				},
				9,//Columns,
				"Profile List header"
				);

			GUI.Label(new Rect(1505.0f, YPosition, 295.0f, 50.0f), "File", "Profile List Header");

			YPosition += 80.0f;

			// Content height grows by 60 units per profile, the same as the row step, so the
			// 410-unit view starts scrolling once there are more than six profiles.
			this.ScrollPos = GUI.BeginScrollView(new Rect(60.0f, YPosition, 1820.0f, 410.0f), this.ScrollPos, new Rect(60.0f, YPosition, 1800.0f, 60*this.PlayerProfiles.Count));

			if (this.GameManager != null)
			{
				foreach (GI_PlayerProfile CurrentProfile in this.PlayerProfiles)
				{
					string RowStyle = "Table Row";
					string RowStyleCentered = "Table Row Centered";
					// The row whose file name matches the manager's loaded profile gets the
					// selected styles.
					if (CurrentProfile.FileName == this.GameManager.GetPlayerProfileFileName())
					{
						RowStyle = "Selected Table Row";
						RowStyleCentered = "Selected Table Row Centered";
					}
					GUI.Label(new Rect(60.0f, YPosition, 285.0f, 50.0f), CurrentProfile.Name, RowStyle);
					GUI.Label(new Rect(345.0f, YPosition, 155.0f, 50.0f), CurrentProfile.Difficulty.ToString(), RowStyle);
					GUI.Label(new Rect(500.0f, YPosition, 111.0f, 50.0f), CurrentProfile.GoldSeasons.ToString(), RowStyleCentered);
					GUI.Label(new Rect(611.0f, YPosition, 111.0f, 50.0f), CurrentProfile.SilverSeasons.ToString(), RowStyleCentered);
					GUI.Label(new Rect(722.0f, YPosition, 111.0f, 50.0f), CurrentProfile.BronzeSeasons.ToString(), RowStyleCentered);
					GUI.Label(new Rect(833.0f, YPosition, 111.0f, 50.0f), CurrentProfile.GoldTournaments.ToString(), RowStyleCentered);
					GUI.Label(new Rect(944.0f, YPosition, 111.0f, 50.0f), CurrentProfile.SilverTournaments.ToString(), RowStyleCentered);
					GUI.Label(new Rect(1055.0f, YPosition, 111.0f, 50.0f), CurrentProfile.BronzeTournaments.ToString(), RowStyleCentered);
					GUI.Label(new Rect(1166.0f, YPosition, 111.0f, 50.0f), CurrentProfile.GoldRaces.ToString(), RowStyleCentered);
					GUI.Label(new Rect(1277.0f, YPosition, 111.0f, 50.0f), CurrentProfile.SilverRaces.ToString(), RowStyleCentered);
					GUI.Label(new Rect(1388.0f, YPosition, 111.0f, 50.0f), CurrentProfile.BronzeRaces.ToString(), RowStyleCentered);
					GUI.Label(new Rect(1505.0f, YPosition, 295.0f, 50.0f), CurrentProfile.FileName, RowStyle);
					// An empty button spanning the row makes the whole row clickable.
					if (GUI.Button(new Rect(0.0f, YPosition, 1800.0f, 50.0f), string.Empty, "Selectable Item"))
					{
						// After loading, the view switches to the editor and the preview is
						// destroyed, so the next edit pass builds the newly loaded profile's car
						// at its stored index.
						this.GameManager.LoadPlayerProfile(CurrentProfile.FileName);

						DisplayMode = GI_GUIProfileDisplayMode.EditProfile;

						// DESTROY THE PLAYER PREFAB
						Destroy(PlayerPrefab);
						PlayerPrefab = null;
						PlayerCarScript = null;
						this.CurrentlySelectedCar = this.GameManager.GetCurrentPlayerPrefabIndex();
					}

					YPosition += 60.0f;
				}
			}

			GUI.EndScrollView();

			if (GUI.Button(new Rect(200.0f, 1000.0f, 300.0f, 100.0f), "Create New profile"))
			{
				if (GameManager != null)
				{
					// The file name returned by CreateNewPlayerProfile is loaded at once, followed
					// by the same reset as a row click.
					GameManager.LoadPlayerProfile(GameManager.CreateNewPlayerProfile());

					DisplayMode = GI_GUIProfileDisplayMode.EditProfile;

					// DESTROY THE PLAYER PREFAB
					Destroy(PlayerPrefab);
					PlayerPrefab = null;
					PlayerCarScript = null;
					this.CurrentlySelectedCar = this.GameManager.GetCurrentPlayerPrefabIndex();
				}
			}

			if (GUI.Button(new Rect(810.0f, 1000.0f, 300.0f, 100.0f), "Delete Active Profile"))
			{
				if (this.GameManager != null)
				{
					// After deleting, the editor is shown with whatever car index the manager then
					// reports.
					GameManager.DeletePlayerProfile();

					DisplayMode = GI_GUIProfileDisplayMode.EditProfile;

					// DESTROY THE PLAYER PREFAB
					Destroy(PlayerPrefab);
					PlayerPrefab = null;
					PlayerCarScript = null;
					this.CurrentlySelectedCar = this.GameManager.GetCurrentPlayerPrefabIndex();
				}
			}

			if (GUI.Button(new Rect(1420.0f, 1000.0f, 300.0f, 100.0f), "View Profile"))
			{
				if (this.GameManager != null)
				{
					// Returns to the editor for the already loaded profile and leaves the preview
					// as it is.
					DisplayMode = GI_GUIProfileDisplayMode.EditProfile;
				}
			}
		}

		GUI.Box(new Rect(0.0f, 1150.0f, 1920.0f, 50.0f), "Want to make your own great games?", "Footer");
		GUI.Box(new Rect(0.0f, 1200.0f, 1920.0f, 50.0f), "Visit www.studio.example and learn to make THIS game.", "Footer");
	}

	/// <summary>
	/// Draws the edit view. It builds the preview car if needed, then draws the history table, car
	/// picker and profile fields, or the saving notice once LoadingScene is set.
	/// </summary>
	private void ShowEditPlayerProfile()
	{
		// RETURN TO AVOID THE NULL REFERENCE
		if (this.GameManager == null)
		{
			return;
		}

		// The preview is built only in play mode, and only when an object named Podium and a
		// prefab for the index both exist; otherwise the view draws without a car.
		if (PlayerPrefab == null && Application.isPlaying)
		{
			GameObject PositionObj = GameObject.Find("Podium");

			if (PositionObj != null && this.GameManager.GetPlayerPrefab(CurrentlySelectedCar) != null)
			{
				PlayerPrefab = Instantiate(this.GameManager.GetPlayerPrefab(CurrentlySelectedCar), PositionObj.transform.position, PositionObj.transform.rotation) as GameObject;
				
				if (PlayerPrefab != null)
				{
					// DISABLE SKID SOUND CONTROLLERS
					SoundController[] WheelSounds = FindObjectsOfType(typeof(SoundController)) as SoundController[];
					foreach (SoundController wS in WheelSounds)
					{
						wS.enabled = false;
					}

					PlayerCarScript = PlayerPrefab.GetComponent<Car>();

					// Browsing onto a locked car leaves the manager's current car unchanged; only
					// unlocked cars become the stored selection.
					if (!this.GameManager.IsPlayerPrefabLocked(CurrentlySelectedCar))
					{
						this.GameManager.SetCurrentPlayerPrefabIndex(CurrentlySelectedCar);
					}
				}
			}
		}
		
		float HeaderHeight = 80.0f;
		float YPosition = 40.0f;
		
		// DRAW GRAPHIC
		if (this.HeaderGraphic)
		{
			// The header is drawn 950 units wide with its aspect ratio kept.
			HeaderHeight = 950 * (((float)this.HeaderGraphic.height) / this.HeaderGraphic.width);
			GUI.DrawTexture(new Rect(0.0f, YPosition, 950, HeaderHeight), HeaderGraphic);
		}

		if (!this.LoadingScene)
		{
			YPosition += (HeaderHeight + 40.0f);

			#region -- TOURNAMENT INFORMATION --

			GUI.Box(new Rect(60.0f, YPosition, 1800.0f, 80.0f), "History & Achievements ", "Table Header");
			YPosition += 80.0f;
			
			GUI.Box(new Rect(60.0f, YPosition, 1800.0f, 410.0f), string.Empty);

			// Inside the group, coordinates are relative to the 1800x410 box. The 150-unit icon
			// grid holds two rows (icons, then captions), and the value grid starts at 146,
			// overlapping it by four units.
			GUI.BeginGroup(new Rect(60.0f, YPosition, 1800.0f, 410.0f));
			GUI.SelectionGrid(new Rect(0.0f, 0.0f, 1800.0f, 150.0f),
				0, //selected,
				new GUIContent[]
				{
					// -- COLUMN DESCRIPTORS --
					new GUIContent(string.Empty),
					new GUIContent(this.Completed),
					new GUIContent(this.GoldCup),
					new GUIContent(this.SilverCup),
					new GUIContent(this.BronzeCup),

					// -- SEASONS --
					new GUIContent(string.Empty),
					new GUIContent("Completed"),
					new GUIContent("Gold"),
					new GUIContent("Silver"),
					new GUIContent("Bronze"),
				},
				5,//Columns,
				"Table Image Column Heads"
				);
			// Fifteen cells fill the five columns row by row: label, total, gold, silver and
			// bronze for seasons, tournaments and races.
			string[] Descriptions = new string[]
				{
					// -- SEASONS --
					"Seasons",
					this.GameManager.GetPlayerSeasonCount().ToString(),
					this.GameManager.GetPlayerGoldSeasons().ToString(),
					this.GameManager.GetPlayerSilverSeasons().ToString(),
					this.GameManager.GetPlayerBronzeSeasons().ToString(),
					
					// -- TOURNAMENTS --
					"Tournaments",
					this.GameManager.GetPlayerTournamentCount().ToString(),
					this.GameManager.GetPlayerGoldTournaments().ToString(),
					this.GameManager.GetPlayerSilverTournaments().ToString(),
					this.GameManager.GetPlayerBronzeTournaments().ToString(),
					
					// -- RACES --
					"Races",
					this.GameManager.GetPlayerRaceCount().ToString(),
					this.GameManager.GetPlayerGoldRaces().ToString(),
					this.GameManager.GetPlayerSilverRaces().ToString(),
					this.GameManager.GetPlayerBronzeRaces().ToString(),
				};
			GUI.SelectionGrid(new Rect(0.0f, 146.0f, 1800.0f, 250.0f),
				0,//selected,
				Descriptions,
				5,//Columns,
				"Table Row Centered"
				);
			GUI.EndGroup();
			#endregion


			#region -- CURRENTLY SELECTED CAR --
			// Skips past the 410-unit history box plus a 60-unit gap.
			YPosition += 470.0f;

			GUI.Box(new Rect(60.0f, YPosition, 660.0f, 390.0f), "Currently Selected Car");
			GUI.Box(new Rect(720.0f, YPosition, 400.0f, 390.0f), "Car Description", "Info Text Box");
			YPosition += 30.0f;

			// Both rates stay zero when there is no preview car, which draws empty bars.
			float SpeedRate = 0.0f;
			float GripRate = 0.0f;
			if (this.PlayerCarScript != null)
			{
				// Grip is the product of three car parameters. Both ratings are normalised between
				// their minimum and maximum, rounded to twelfths and clamped to 0..1. With the
				// defaults, a 165 mph car gives (165-130)/70 = 0.5, or 6/12, and a grip of 5 gives
				// (5-1)/8 = 0.5.
				float currentGrip = this.PlayerCarScript.SlipFactor * this.PlayerCarScript.frontalArea * this.PlayerCarScript.sideAreaMultiplier;

				// SPEED VALUES
				SpeedRate = Mathf.Round(((this.PlayerCarScript.GetTopSpeed() * GI_Math.MPSTOMPH) - this.MinimumCarSpeed) / (this.MaximumCarSpeed - this.MinimumCarSpeed) * 12.0f) / 12.0f;

				// GRIP AND SLIP
				GripRate = Mathf.Round(((currentGrip - this.MinimumCarGrip) / (this.MaximumCarGrip - this.MinimumCarGrip) * 12.0f)) / 12.0f;

				// DON'T ALLOW RATING OF LESS THAN MINIMUM VALUES
				SpeedRate = Mathf.Clamp01(SpeedRate);
				GripRate = Mathf.Clamp01(GripRate);
			}

			GUI.Label(new Rect(730.0f, YPosition + 25.0f, 100.0f, 28.0f), "Speed", "Stats Bar Label");
			GUI.Label(new Rect(730.0f, YPosition + 58.0f, 100.0f, 28.0f), "Traction", "Stats Bar Label");

			// Width and texture coordinates scale together, so the bar texture is cropped rather
			// than stretched: a rate of 0.5 draws its left half across 133 units.
			GUI.DrawTextureWithTexCoords(new Rect(830.0f, YPosition + 25.0f, 266.0f * SpeedRate, 26.0f), StatsBarTexture, new Rect(0.0f, 0.0f, SpeedRate, 1.0f));
			GUI.DrawTextureWithTexCoords(new Rect(830.0f, YPosition + 58.0f, 266.0f * GripRate, 26.0f), StatsBarTexture, new Rect(0.0f, 0.0f, GripRate, 1.0f));

			GUI.Box(new Rect(730.0f, YPosition + 110.0f, 380.0f, 300.0f), this.GameManager.GetPlayerPrefabDescription( CurrentlySelectedCar ), "Info Text");


			if (InsetCamera != null)
			{
				// pixelRect counts pixels up from the bottom of the screen, so the top-down canvas
				// position is flipped. The camera's bottom edge is the screen height minus the
				// positive Offset, the box top YPosition and the 350-unit height, with canvas
				// values scaled by ry.
				InsetCamera.pixelRect = new Rect(70.0f * rx, Screen.height - Mathf.Max(this.Offset, 0.0f) - 350.0f * ry - YPosition * ry, 640.0f * rx, 350.0f * ry);
				// Rendered by hand on each GUI pass, after the rect is updated.
				InsetCamera.Render();
			}

			if (this.GameManager.IsPlayerPrefabLocked(CurrentlySelectedCar))
			{
				GUI.Label(new Rect(66.0f, YPosition + 86.0f, 660.0f, 120.0f), "LOCKED", "Waiting Shadow");
				GUI.Label(new Rect(60.0f, YPosition + 80.0f, 660.0f, 120.0f), "LOCKED", "Waiting");
			}

			if (GUI.Button(new Rect(70.0f, 1125.0f, 40.0f, 80.0f), "<"))
			{
				// Wraps to the last car; destroying the preview makes the next pass build the
				// newly selected one.
				CurrentlySelectedCar--;
				if (CurrentlySelectedCar < 0)
				{
					CurrentlySelectedCar = this.GameManager.GetPlayerPrefabCount() - 1;
				}
				
				// DESTROY THE PLAYER PREFAB
				Destroy(PlayerPrefab);
				PlayerPrefab = null;
				PlayerCarScript = null;
			}
			if (GUI.Button(new Rect(670.0f, 1125.0f, 40.0f, 80.0f), ">"))
			{
				CurrentlySelectedCar++;
				// Wraps past the last car back to the first, then destroys the preview in the same
				// way.
				if (CurrentlySelectedCar > (this.GameManager.GetPlayerPrefabCount() - 1))
				{
					CurrentlySelectedCar = 0;
				}
				
				// DESTROY THE PLAYER PREFAB
				Destroy(PlayerPrefab);
				PlayerPrefab = null;
				PlayerCarScript = null;
			}
			
			GUI.Box(new Rect(110.0f, 1130.0f, 560.0f, 70.0f), this.GameManager.GetPlayerPrefabName(CurrentlySelectedCar), "Box Overlay");
			GUI.Box(new Rect(110.0f, 1230.0f, 560.0f, 30.0f), ("Profile File : " + this.GameManager.GetPlayerProfileFileName()));
			#endregion


			#region -- PROFILE INFORMATION --
			// Moves back to the top of the car boxes so the profile fields line up beside them on
			// the right.
			YPosition -= 30.0f;
			GUI.Label(new Rect(1160.0f, YPosition, 250.0f, 80.0f), "Driver Name", "Input Label");
			GUI.Label(new Rect(1410.0f, YPosition, 50.0f, 80.0f), ":", "Input Label");

			// The field's text, limited to 20 characters, is written back to the manager on every
			// GUI pass, not only when it changes.
			GameManager.SetPlayerName( GUI.TextField(new Rect(1460.0f, YPosition, 400.0f, 80.0f), this.GameManager.GetPlayerName(), 20) );

			YPosition += 80.0f;
			GUI.Label(new Rect(1160.0f, YPosition, 250.0f, 80.0f), "XP", "Input Label");
			GUI.Label(new Rect(1410.0f, YPosition, 50.0f, 80.0f), ":", "Input Label");
			GUI.Label(new Rect(1460.0f, YPosition, 400.0f, 80.0f), this.GameManager.GetPlayerXP().ToString(), "Input Label");

			YPosition += 80.0f;
			GUI.Label(new Rect(1160.0f, YPosition, 250.0f, 80.0f), "Difficulty", "Input Label");
			GUI.Label(new Rect(1410.0f, YPosition, 50.0f, 80.0f), ":", "Input Label");
			GUI.Label(new Rect(1500.0f, YPosition, 320.0f, 80.0f), this.GameManager.GetDifficultyString(), "Input Label Center");
			if (GUI.Button(new Rect(1460.0f, YPosition, 40.0f, 80.0f), "<"))
			{
				this.GameManager.DecreaseDifficulty();
			}
			if (GUI.Button(new Rect(1820.0f, YPosition, 40.0f, 80.0f), ">"))
			{
				this.GameManager.IncreaseDifficulty();
			}
			#endregion



			YPosition += 120.0f;

			if (GUI.Button(new Rect(1160.0f, YPosition + 30.0f, 250.0f, 100.0f), "Change Profile"))
			{
				if (this.GameManager != null)
				{
					// Saves before listing, so the directory scan includes the current profile's
					// latest state.
					this.GameManager.SavePlayerProfile(false);
					PlayerProfiles = this.GameManager.GetProfileDirectoryInfo();

					DisplayMode = GI_GUIProfileDisplayMode.LoadCreateProfile;
				}
			}
			if (GUI.Button(new Rect(1610.0f, YPosition + 30.0f, 250.0f, 100.0f), "Back"))
			{
				// Back only sets flags; the save and navigation happen on a later pass, in the
				// else branch below.
				this.LoadingScene = true;
				this.LastButtonPressed = "Back";
			}
		}
		else
		{
			GUI.Box(new Rect(684.0f, 596.0f, 500, 140), "Saving Profile", "Waiting Shadow");
			GUI.Box(new Rect(690.0f, 590.0f, 500, 140), "Saving Profile", "Waiting");
			GUI.Box(new Rect(690.0f, 750.0f, 500, 35), "Please do not turn off your computer");

			GUI.Box(new Rect(0.0f, 1150.0f, 1920.0f, 50.0f), "Want to make your own great games?", "Footer");
			GUI.Box(new Rect(0.0f, 1200.0f, 1920.0f, 50.0f), "Visit www.studio.example and learn to make THIS game.", "Footer");

			// Clearing LastButtonPressed first means the save and GoBack run once, even though the
			// saving notice keeps being drawn.
			if(this.LastButtonPressed == "Back")
			{
				this.LastButtonPressed = string.Empty;
				this.GameManager.SavePlayerProfile(false);
				this.GameManager.GoBack();				
			}
		}
	}
	#endregion
}
