/*
 * Drives several Unity scenes and trigger zones that all reach the shared GI_GameManager.Instance
 * and GI_AudioManager.Instance singletons. The tournament-winner scene fills in result text, a
 * trophy model and a two-sided cork board of stage photos, and pages through them from the camera
 * animator's waypoint callbacks. The trophy room builds one pillar per tournament and adds camera
 * waypoints for each, in creation order. The main menu changes track weather, fog and time of day
 * on each camera cut. Both result scenes raise QualitySettings.shadowDistance on load and put the
 * saved value back in OnDestroy. The trigger zones push speed or handbrake settings onto AI
 * drivers that stay inside them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Shows one tournament result and pages its stage photos across the two faces of a cork board, six
/// photos per face. The camera waypoint callbacks set the order: waypoint 2 stamps placements onto
/// the photos, and waypoint 3 flips to the next page when stages remain.
/// </summary>
public class GI_SceneManager_TournamentWinner : MonoBehaviour {
	/// <summary>
	/// Looked up by texture name against the name GetRacePhotoString returns; the first match wins.
	/// </summary>
	public List <Texture2D> TrackPhotos = new List <Texture2D> ();
	/// <summary>
	/// Slots are grouped by board face: face 0 uses indices 0-5 and face 1 uses 6-11.
	/// </summary>
	public List <GameObject> Photographs = new List <GameObject> ();
	
	/// <summary>
	/// Indexed by CorkBoardSide, so each entry is the header text for one face.
	/// </summary>
	public List <TextMesh> LeftCorkBoardHeaderText = new List <TextMesh> ();
	public Transform LeftCorkBoard;
	
	public Transform HeaderTextTransform;
	public Transform FooterTextTransform;
	
	public List <GameObject> Trophies = new List <GameObject> ();
	public TextMesh TournamentName;
	public TextMesh Trophy;
	public TextMesh Recipient;
	
	private GI_GameManager GameManager;
	/// <summary>
	/// Value saved on load and written back in OnDestroy.
	/// </summary>
	private float CurrentShadowDistance;
	
	private int StageCount = 0;
	/// <summary>
	/// Zero-based index of the first stage shown on the current page.
	/// </summary>
	private int StageDisplayBase = 0;
	private int MaxPhotosAtOnce = 6;
	
	/// <summary>
	/// Flips between 0 and 1 before each rotation, so the new page is drawn on the face that is
	/// turning toward the camera.
	/// </summary>
	private int CorkBoardSide = 0;
	
	private GI_CameraWaypointAnimator Cwa;
	
	/// <summary>
	/// Keeps the key press from calling ShowTournamentStandings more than once.
	/// </summary>
	private bool Loading;
	
	// Use this for initialization
	void Start () {
		string trophyString=string.Empty;
		CurrentShadowDistance = QualitySettings.shadowDistance;
		QualitySettings.shadowDistance = 1000;
		Cwa = GetComponent <GI_CameraWaypointAnimator> ();
		if(Cwa) {
			Cwa.RegisterCameraWaypointChangeCallback (WaypointChanged);
		}
		GameManager = GI_GameManager.Instance;
		// Without a game manager the scene keeps its default text, trophy and board.
		if(!GameManager) {
			return;
		}
		if(GI_AudioManager.Instance) {
			GI_AudioManager.Instance.PlayMusic ("Trophy Music", 0.0f, true);
		}
		StageCount = GameManager.GetCurrentStageCount ();
		if(HeaderTextTransform) {
			TextMesh tm = HeaderTextTransform.GetComponent <TextMesh> ();
			if(tm !=null) {
				tm.text = GameManager.GetCurrentTournamentName ();	
			}
		}
		// Placements 1-3 map to a cup name and to Trophies[placement-1]. A placement of 4 or worse
		// leaves trophyString empty, so the footer reads "Winner : ".
		int placement = GameManager.GetCurrentTournamentPlacement ();
		if(placement < 4) {
			switch (placement) {
			case 1:
				trophyString = "Gold Cup";
				break;
			case 2:
				trophyString = "Silver Cup";
				break;
			case 3:
				trophyString = "Bronze Cup";
				break;
			default:
				break;
			}
			// The Count check lets the trophy list hold fewer than three prefabs.
			if(((placement-1)<Trophies.Count) && (Trophies [placement - 1] != null)) {
				Instantiate (Trophies [placement - 1], new Vector3 (0, -52.4f, 15.1f), Quaternion.identity);
			}
		}
		if(FooterTextTransform) {
			TextMesh tm = FooterTextTransform.GetComponent <TextMesh> ();
			if(tm !=null) {
				tm.text = "Winner : "+trophyString;	
			}
		}
		
		if(TournamentName) {
			TournamentName.text = GameManager.GetCurrentTournamentName ();
		}
		
		if(Trophy) {
			Trophy.text = trophyString;
		}
		
		if(Recipient) {
			Recipient.text = GameManager.GetPlayerName ();
		}
		
		// First page: face 0, stages 1 to 6.
		PopulateBoard ();
	}
	
	/// <summary>
	/// Fills the six slots of the current face with stages StageDisplayBase to StageDisplayBase+5
	/// and hides slots past StageCount. Example: with StageCount 8 on the second page (base 6, face
	/// 1), the header reads "Stages 7-8", slots 6 and 7 show stages 6 and 7 (zero-based), and slots
	/// 8-11 are hidden.
	/// </summary>
	void PopulateBoard () {
		
		if(CorkBoardSide <LeftCorkBoardHeaderText.Count)  
		if(LeftCorkBoardHeaderText [CorkBoardSide] != null) {
         // The upper bound is clamped to StageCount; 4 stages on the first page give "Stages 1-4".
         LeftCorkBoardHeaderText [CorkBoardSide].text = "Tournament Results: Stages " + (StageDisplayBase + 1) + "-" + Mathf.Min (StageCount, (StageDisplayBase + MaxPhotosAtOnce));
		}
		
		int photoIndex = CorkBoardSide * MaxPhotosAtOnce;
		
		// Returns before touching any photo when the list lacks a full block for this face; the
		// header has already been updated.
		if(photoIndex + MaxPhotosAtOnce > Photographs.Count) {
			return;
		}
		
		int pics = 0, i;
		for(i=photoIndex; i<(photoIndex+MaxPhotosAtOnce); i++) {
			// pics + StageDisplayBase is the zero-based stage index for this slot.
			if(pics + StageDisplayBase >= StageCount) {
				if(Photographs[i] != null) {
				   Photographs[i].SetActive (false);
				}
			} else {
				if(Photographs[i] != null) {
				 string photoName = GameManager.GetRacePhotoString (GameManager.GetCurrentTournament (), pics + StageDisplayBase);
				 Photographs [i].SetActive (true);
				 // A null name or a name with no matching texture leaves the slot's current
				 // texture in place.
				 if(photoName != null) {
				  foreach(Texture2D photo in TrackPhotos) {
						if(photo.name == photoName) {
							Photographs [i].renderer.material.SetTexture ("_MainTex", photo);
							break;
						}
					}
				 }
				 Transform overlayText = Photographs [i].transform.FindChild ("Photo Overlay Text");
				 TextMesh photoTextMesh = overlayText.GetComponent <TextMesh> ();
				 if(photoTextMesh) {
					// Each stage's placement is formatted as an ordinal, such as 2 → "2nd". The
					// text is then hidden so PhotoReveal can stamp it in later.
					photoTextMesh.text = GI_StringUtility.FormatPosition (GameManager.GetCurrentTournamentPlacement (pics + StageDisplayBase));	
				 }
				 overlayText.gameObject.SetActive (false);
				}
			}
			pics++;
		}
	}
	
	/// <summary>
	/// Callback from GI_CameraWaypointAnimator with the index of the waypoint just reached.
	/// Waypoint 6 flips back to the first page, 2 starts the stamp reveal, and 3 moves to the next
	/// page if stages remain.
	/// </summary>
	public void WaypointChanged (int wp) {
		if(wp == 6) {
			if(CorkBoardSide == 0) {
					 CorkBoardSide = 1;
			} else {
					 CorkBoardSide = 0;
			}
			
			StageDisplayBase = 0;
			PopulateBoard ();
			// The interpolator advances at speed per second, so 0.08 takes about 12.5 s to finish
			// the half turn; the 0.5 page flip takes about 2 s.
			StartCoroutine (RotateBoard (0.08f));
		}
		
		if(wp == 2) {
			StartCoroutine (PhotoReveal ());
		}
		
		if(wp == 3) {
			// Example: StageCount 10 pages once (10 > 0+6) but not again (10 > 6+6 is false).
			if(StageCount > (StageDisplayBase + MaxPhotosAtOnce)) {
			  if(Cwa) {
				 // Rewinds the camera to waypoint 1 so the reveal sequence plays again for the new
				 // page.
				 Cwa.SetCurrentWaypoint (1);
			     StageDisplayBase += MaxPhotosAtOnce;
			     if(CorkBoardSide == 0) {
					 CorkBoardSide = 1;
			     } else {
					 CorkBoardSide = 0;
			     }
			     PopulateBoard ();
			     StartCoroutine (RotateBoard (0.5f));
			  }
			}
		}
		
	}
	
	
	void OnDestroy () {
		QualitySettings.shadowDistance = CurrentShadowDistance;
	}
	
	void Update () {
		// Any key press opens the standings once; Loading blocks repeats.
		if(Input.anyKeyDown && !Loading && GameManager) {
			GameManager.ShowTournamentStandings ();
			Loading = true;
		}
	}
	
	
	/// <summary>
	/// Stamps the overlay text onto the current page's photos one at a time. Frame deltas add up
	/// until they pass the wait for that photo: 1.0 s for the first and 1.5 s for each after. The
	/// loop stops when the page has no stages left.
	/// </summary>
	IEnumerator PhotoReveal () {
		float timer = 0;
		int photoIndex = 0;
		float [] revealSecondsArray = {1.0f, 1.5f, 1.5f, 1.5f, 1.5f, 1.5f};
		float nextTime = 0.0f;
		while(photoIndex<MaxPhotosAtOnce) {
			// Example: StageCount 8 with base 6 reveals only 2 photos.
			if(photoIndex >= (StageCount - StageDisplayBase)) {
				break;
			}
			if(photoIndex<revealSecondsArray.Length) {
				nextTime = revealSecondsArray [photoIndex];
			} else {
				nextTime = 1.0f;
			}
			timer += Time.deltaTime;
			if(timer > nextTime) {
				timer = 0;
				Transform t;
				t = Photographs [photoIndex + (CorkBoardSide * MaxPhotosAtOnce)].transform.FindChild ("Photo Overlay Text");
				// A stamp sound plays only when the overlay is still hidden.
				if((t != null) && (!t.gameObject.activeSelf)) {
					if(GI_AudioManager.Instance != null) {
					 GI_AudioManager.Instance.Play ("Stamp",Vector3.zero,1.0f,GI_AudioTrack.Scene);
					}
				 t.gameObject.SetActive (true);	
			    }
			    photoIndex++;
			}
			yield return 0;
		}
		if(Cwa != null) {
			// A partial page leaves photoIndex below six, so the camera moves on by itself. A full
			// page waits at this waypoint.
			if(photoIndex != MaxPhotosAtOnce) {
				Cwa.AdvanceWaypoint ();
			}
		}
	}
	
	/// <summary>
	/// Turns the board 180° about Y from its current angle, so each call shows the other face.
	/// Mathf.Lerp clamps its parameter to 1, so overshooting on the last frame still lands exactly
	/// on targetY.
	/// </summary>
	IEnumerator RotateBoard (float speed) {
	 if(LeftCorkBoard != null) {
	 	float sourceY = LeftCorkBoard.eulerAngles.y;
		float targetY = sourceY + 180;
		float interpolator = 0.0f;
		while(interpolator <= 1.0f) {
			interpolator += Time.deltaTime * speed;
			LeftCorkBoard.eulerAngles = new Vector3 (LeftCorkBoard.eulerAngles.x, Mathf.Lerp (sourceY, targetY, interpolator), LeftCorkBoard.eulerAngles.z);
			yield return 0;
		}
	 }
	}

}
/// <summary>
/// Places one pillar per tournament on either side of the master pillar and labels each with the
/// season placement. Each pillar adds three camera waypoints in creation order, and a final
/// waypoint is added after them all.
/// </summary>
public class GI_SceneManager_TrophyRoom : MonoBehaviour {
	
	public List <GameObject> TrophyPillarPrefabs = new List <GameObject> ();
	public float TrophyPillarXOffset = 80.0f;
	public float TrophyPillarYOffset;
	public float TrophyPillarZOffset = 10.0f;
	/// <summary>
	/// Extra Z added to every second pillar on each side.
	/// </summary>
	public float TrophyPillarZStagger = 10.0f;
	
	public TextMesh SeasonStatus;
	
	public GameObject MasterPillar;
	
	public Transform FinalWaypointTransform;
	public float FinalWaypointSpeed = 0.2f;
	
	private GI_GameManager GameManager;
	
	private float CurrentShadowDistance;
	
	private GI_CameraWaypointAnimator Cwa;
	
	void Awake () {
		CurrentShadowDistance = QualitySettings.shadowDistance;
		QualitySettings.shadowDistance = 1000;
		Cwa = GetComponent <GI_CameraWaypointAnimator> ();
		GameManager = GI_GameManager.Instance;
		if(!GameManager) {
			return;
		}
		
		if(GI_AudioManager.Instance) {
			GI_AudioManager.Instance.PlayMusic ("Trophy Music", 3.0f, true);
		}
	}
	
	// Use this for initialization
	void Start () {
		if(GameManager == null) {
			return;
		}
		
		int totalTournaments = GameManager.GetTournamentCount ();
		int totalPlacements = GameManager.GetCurrentSeasonalPlacementsCount ();
		int masterPlacement;
		
		// The season counts as complete only once every tournament has a placement.
		// masterPlacement 0 stands for "in progress".
		if(totalPlacements == totalTournaments) {
			masterPlacement = GameManager.GetCurrentSeasonalPlacement ();
		} else {
			masterPlacement = 0;
		}
		
		if(SeasonStatus != null) {
		 SeasonStatus.text = masterPlacement == 0 ? "Season in Progress" : "Season Complete";
		}
		
		if(MasterPillar != null) {
			Transform dynamicText = MasterPillar.transform.Find ("Dynamic Text");
			if(dynamicText != null) {
			   TextMesh tm = dynamicText.GetComponent <TextMesh> ();
			   if(tm != null) {
				 if(masterPlacement != 0) {
				  tm.text = GI_StringUtility.FormatPosition (masterPlacement) + " Place";
				 } else {
					tm.text = "Incomplete";
				 }
			   }
			}
			
			Transform overlay=null;
			
			// 0 shows the question mark and 1-3 show the matching trophy. Any other placement
			// shows the certificate with the player's name.
			switch(masterPlacement) {
			case 0:
				overlay = MasterPillar.transform.Find ("Question Mark");
				if(overlay != null) {
					overlay.gameObject.SetActive (true);
				}
				break;
			case 1:
				overlay = MasterPillar.transform.Find ("Trophy Gold");
				if(overlay != null) {
					overlay.gameObject.SetActive (true);
				}
				break;
			case 2:
				overlay = MasterPillar.transform.Find ("Trophy Silver");
				if(overlay != null) {
					overlay.gameObject.SetActive (true);
				}
				break;
			case 3:
				overlay = MasterPillar.transform.Find ("Trophy Bronze");
				if(overlay != null) {
					overlay.gameObject.SetActive (true);
				}
				break;
			default:
				overlay = MasterPillar.transform.Find ("Certificate");
				if(overlay != null) {
					Transform certificateText = overlay.Find ("Dynamic Text");
					if(certificateText != null) {
						TextMesh tm = certificateText.GetComponent <TextMesh> ();
						if(tm != null) {
							tm.text = GameManager.GetPlayerName ();
							overlay.gameObject.SetActive (true);
						}
					}
				}
				break;
			}
			
		}
		
		// Example: 5 tournaments gives 3 left and 2 right pillars. Tournaments 0-2 go left,
		// outermost first, and 3-4 go right, nearest first.
		int leftPillarCount=Mathf.CeilToInt (totalTournaments / 2f);
		int rightPillarCount=Mathf.FloorToInt (totalTournaments / 2f);
		Transform masterPillarTransform = MasterPillar.transform;
		
		int ptIndex=0;
		int tournamentIndex = 0;
		
		for(int i=0;i < leftPillarCount; i++) {
			
			Vector3 trophyPillarPosition;
		    // The left pillar at index i sits (leftPillarCount - i) offsets out. With 3 left
		    // pillars and an 80 offset, they land at -240, -160 and -80 along the master's right
		    // axis.
		    trophyPillarPosition = masterPillarTransform.position + ((-masterPillarTransform.right) * (TrophyPillarXOffset * (leftPillarCount - i)));
			// Y is set outright, and the Z offset is added in world space, not along the master
			// pillar's facing.
			trophyPillarPosition.y = TrophyPillarYOffset;
			trophyPillarPosition.z += TrophyPillarZOffset;
			
			if(i%2 != 0) {
				trophyPillarPosition.z += TrophyPillarZStagger;
			}
			
			// Prefabs are used in turn. ptIndex carries on into the right-hand loop, so the
			// sequence continues across both sides.
			GameObject myGO = Instantiate (TrophyPillarPrefabs [ptIndex], trophyPillarPosition, Quaternion.identity) as GameObject;
            SetupTrophyPillar (myGO, tournamentIndex);
			
			ptIndex++;
			if(ptIndex>(TrophyPillarPrefabs.Count-1)) {
				ptIndex = 0;
			}
			
			tournamentIndex++;
			
		}
		
		for(int i=0;i < rightPillarCount; i++) {
			
			Vector3 trophyPillarPosition;
		    // Right pillars sit (i+1) offsets out: 80, 160 and so on.
		    trophyPillarPosition = masterPillarTransform.position + (masterPillarTransform.right * (TrophyPillarXOffset * (i + 1)));
			trophyPillarPosition.y = TrophyPillarYOffset;
			trophyPillarPosition.z += TrophyPillarZOffset;
			
			if(i%2 != 0) {
				trophyPillarPosition.z += TrophyPillarZStagger;
			}
			
			GameObject myGO = Instantiate (TrophyPillarPrefabs [ptIndex], trophyPillarPosition, Quaternion.identity) as GameObject;
            SetupTrophyPillar (myGO, tournamentIndex);
			
			ptIndex++;
			if(ptIndex>(TrophyPillarPrefabs.Count-1)) {
				ptIndex = 0;
			}
			
			tournamentIndex++;
		}
			
		if(FinalWaypointTransform != null) {
			if(Cwa != null) {
				// Added after every pillar's waypoints, so the camera tour ends here.
				Cwa.AddWaypoint (FinalWaypointTransform, FinalWaypointSpeed);			
			}
		}
	}
	
	/// <summary>
	/// Each pillar adds three waypoints with falling speeds (0.4, 0.3, 0.2), then sets its title
	/// and placement text. A placement of -1 keeps only the question mark and shows "Incomplete".
	/// Placements 1-3 keep the matching trophy. Higher placements hide all three trophies and keep
	/// the certificate with the player's name.
	/// </summary>
	void SetupTrophyPillar (GameObject pillarObject, int tournamentIndex) {
		if(GameManager == null) {
			return;
		}
		
		Transform pillarTrans = pillarObject.transform;
		Transform cwapoint;
		if(Cwa != null) {
			cwapoint = pillarTrans.Find ("Waypoint 1");
			Cwa.AddWaypoint (cwapoint, 0.4f);
			cwapoint = pillarTrans.Find ("Waypoint 2");
			Cwa.AddWaypoint (cwapoint, 0.3f);
			cwapoint = pillarTrans.Find ("Waypoint 3");
			Cwa.AddWaypoint (cwapoint, 0.2f);
		}
		
		TextMesh tm;
		
		int placement = GameManager.GetCurrentSeasonalPlacement (tournamentIndex);
		
		Transform t = pillarTrans.Find ("Dynamic Text 1");
		if(t != null) {
			tm = t.GetComponent <TextMesh> ();
			if(tm != null) {
				tm.text = GameManager.GetTournamentName (tournamentIndex);
			}
		}
		
		t = pillarTrans.Find ("Dynamic Text 2");
		if(t != null) {
			tm = t.GetComponent <TextMesh> ();
			if(tm != null) {
				if(placement != -1) {
				 tm.text = GI_StringUtility.FormatPosition (placement) + " Place";
				} else {
					tm.text = "Incomplete";
				}
			}
		}
		
		Transform gold = pillarTrans.Find ("Trophy Gold");
		Transform silver = pillarTrans.Find ("Trophy Silver");
		Transform bronze = pillarTrans.Find ("Trophy Bronze");
		Transform certificate = pillarTrans.Find ("Certificate");
		Transform questionMark = pillarTrans.Find ("Question Mark");
		if(questionMark && (placement != -1)) {
			questionMark.gameObject.SetActive (false);
		}
		if(gold != null && (placement != 1)) {
			gold.gameObject.SetActive (false);
		}
		
		if(silver != null && (placement != 2)) {
			silver.gameObject.SetActive (false);
		}
		
		if(bronze != null && (placement != 3)) {
			bronze.gameObject.SetActive (false);
		}
		
		if(certificate != null) {
			if(placement == -1) {
				certificate.gameObject.SetActive (false);
			} else {
				t = certificate.Find ("Dynamic Text");
				if(t != null) {
					tm = t.GetComponent <TextMesh> ();
					if(tm != null) {
						tm.text = GameManager.GetPlayerName ();
					}
				}
			}
		}
		
	}
	
	/// <summary>
	/// Any key press returns to the main menu.
	/// </summary>
	void Update () {
		if(GameManager != null) {
			if(Input.anyKeyDown) {
				GameManager.ShowMainMenu ();
			}
		}
	}
	
	void OnDestroy () {
		QualitySettings.shadowDistance = CurrentShadowDistance;
	}
	
}
/// <summary>
/// Runs a cinematic, GUI-less race behind the main menu and changes track conditions as the race
/// camera cuts.
/// </summary>
public class GI_SceneManager_Woodland_MainMenu : MonoBehaviour {
	
	private GI_GameManager GameManager;
	private GI_AudioManager AudioManager;
	private GI_RaceTrackManager TrackManager;
	
	private int CameraChangeCount;
	
	void Awake () {
		
		CameraChangeCount = 0;
		
		GameManager = GI_GameManager.Instance;
		AudioManager = GI_AudioManager.Instance;
		
		if(GameManager != null) {
			GameManager.RenderRaceGUI = false;
			GameManager.PlayStartSequence = true;
			GameManager.RaceType = GI_GameManager_RaceType.Cinematic;
		}
		
		if(AudioManager != null) {
			AudioManager.SetTrackVolume (GI_AudioTrack.Music, 1.0f);
			AudioManager.SetTrackVolume (GI_AudioTrack.Scene, 1.0f);
			// Track1 starts muted and is turned up at the third camera cut, together with the wet
			// night scene.
			AudioManager.SetTrackVolume (GI_AudioTrack.Track1, 0.0f);
			AudioManager.PlayMusic ("Game Music 1", 3.0f, true);
		}
		
	}
	
	// Use this for initialization
	void Start () {
		if(Application.isPlaying) {
			TrackManager = GI_RaceTrackManager.Instance;
			GI_RaceCameraManager raceCameraManager = GI_RaceCameraManager.Instance;
			if(raceCameraManager != null) {
				raceCameraManager.RegisterCameraChangeCallback (CameraChange);
			}
		}
	}

	/// <summary>
	/// Counts camera cuts. Cut 3 sets a wet, foggy night and cut 7 sets a wet, clear day. All other
	/// cuts before 8 leave the conditions alone. From cut 8 on, weather and time of day are picked
	/// at random, and visibility too after cut 12.
	/// </summary>
	public void CameraChange () {
		if(TrackManager == null) {
			return;
		}
		
		CameraChangeCount++;
		
		if(CameraChangeCount == 3) {
			TrackManager.Weather = GI_RaceTrackManager_Weather.Wet;
			TrackManager.Visibility = GI_RaceTrackManager_Visibility.LightFog;
			TrackManager.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Night;
			if(AudioManager) {
					AudioManager.SetTrackVolume (GI_AudioTrack.Track1, 1.0f);
			}
			return;
		}
		
		if(CameraChangeCount == 7) {
			if(AudioManager != null) {
				AudioManager.SetTrackVolume (GI_AudioTrack.Scene, 1.0f);
			}
			TrackManager.Weather = GI_RaceTrackManager_Weather.Wet;
			TrackManager.Visibility = GI_RaceTrackManager_Visibility.Clear;
			TrackManager.TimeOfDay = GI_RaceTrackManager_TimeOfDay.Day;
			return;
		}
		
		if(CameraChangeCount < 7) {
			return;
		}
		
		int visibilityIndex, timeIndex, weatherIndex;
		
		// Random.Range with int arguments excludes the maximum, so each index is 0 or 1 and picks
		// one of the first two enum values.
		visibilityIndex = Random.Range (0, 2);
		timeIndex = Random.Range (0, 2);
		weatherIndex = Random.Range (0, 2);
		
		TrackManager.Weather = (GI_RaceTrackManager_Weather) weatherIndex;
		if(CameraChangeCount > 12) {
		 TrackManager.Visibility = (GI_RaceTrackManager_Visibility) visibilityIndex;
		}
		TrackManager.TimeOfDay = (GI_RaceTrackManager_TimeOfDay) timeIndex;
	}

}
/// <summary>
/// Sets the handbrake override on any AI driver on every physics step while its collider stays
/// inside this trigger.
/// </summary>
[RequireComponent (typeof (Collider))]
public class HandBrakeZone : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Sets the object to the "Car Trigger" layer, which the physics settings can use to limit
		// what it collides with.
		gameObject.layer = LayerMask.NameToLayer ("Car Trigger");
	}
	
	void OnTriggerStay (Collider other) {
		// The controller is looked up on the parent, so the collider is expected to sit on a child
		// of the car's root.
		GI_RaceDriverAIController aiController = other.transform.parent.GetComponent <GI_RaceDriverAIController> ();
		if(!aiController) {
			return;
		}
		
		aiController.SetHandBrakeOverride ();
	}
}
/// <summary>
/// Holds AI drivers on the starting grid to speed averaging with a minimum speed, then destroys
/// itself DestructionTime seconds after Start.
/// </summary>
[RequireComponent (typeof (Collider))]
public class StartingGridController : MonoBehaviour {
	private float DestructionTimer;
	
	public float MinimumSpeed = 40;
	public float DestructionTime = 50;

	// Use this for initialization
	void Start () {
		gameObject.layer = LayerMask.NameToLayer ("Car Trigger");
		DestructionTimer = 0;
	}
	
	void Update () {
		DestructionTimer += Time.deltaTime;
		if(DestructionTimer > DestructionTime) {
			DestroyObject (gameObject);
		}
	}
	
	void OnTriggerStay (Collider other) {
		GI_RaceDriverAIController aiController = other.transform.parent.GetComponent <GI_RaceDriverAIController> ();
		if(!aiController) {
			return;
		}
		
		aiController.SetNavigationMode (GI_RaceDriverNavigationMode.SpeedAveraging);
		aiController.SetMinimumSpeed (MinimumSpeed);
	}
}
/// <summary>
/// Sets a minimum speed on AI drivers inside it and destroys itself DestructionInSeconds after
/// Start.
/// </summary>
[RequireComponent (typeof (Collider))]
public class TimedTrafficDiffuseZone : MonoBehaviour {
	
	public float MinSpeedOverride = 50;
	public float DestructionInSeconds = 20;
	
	private float timer;
	
	// Use this for initialization
	void Start () {
		gameObject.layer = LayerMask.NameToLayer ("Car Trigger");
		timer = 0;
	}
	
	void Update () {
		timer += Time.deltaTime;
		if(timer > DestructionInSeconds) {
			Destroy (gameObject);
		}
	}
	
	void OnTriggerStay (Collider other) {
		GI_RaceDriverAIController aiController = other.transform.parent.GetComponent <GI_RaceDriverAIController> ();
		if(!aiController) {
			return;
		}
		
		aiController.SetMinimumSpeed (MinSpeedOverride);
	}
}
/// <summary>
/// Sets a minimum speed on AI drivers for as long as they stay inside it, with no time limit.
/// </summary>
[RequireComponent (typeof (Collider))]
public class TrafficDiffuseZone : MonoBehaviour {
	
	public float MinSpeedOverride = 50;
	
	// Use this for initialization
	void Start () {
		gameObject.layer = LayerMask.NameToLayer ("Car Trigger");
	}
	
	void OnTriggerStay (Collider other) {
		GI_RaceDriverAIController aiController = other.transform.parent.GetComponent <GI_RaceDriverAIController> ();
		if(!aiController) {
			return;
		}
		
		aiController.SetMinimumSpeed (MinSpeedOverride);
	}
}

/// <summary>
/// Creates and plays a looping scene sound on this object through the audio manager at Awake.
/// </summary>
public class SceneSound : MonoBehaviour {
	
	public string SoundName;
	public GI_AudioTrack AudioTrack = GI_AudioTrack.Scene;
	public AudioRolloffMode Attenuation;
	
	private GI_AudioManager AudioManager;
	
	
	void Awake () {
		if(this.SoundName == null) {
			return;	
		}
		
		AudioManager = GI_AudioManager.Instance;
		if(!AudioManager) {
			return;	
		}
		
		int audioID = AudioManager.CreateAudioSource (this.gameObject,this.SoundName,AudioTrack);
		// -1 means the audio manager could not create the source, so no attenuation is set and
		// nothing plays.
		if(audioID != -1) {
			AudioManager.SetAudioSourceAttenuation (audioID,Attenuation);
			AudioManager.PlayAudioSource (audioID);	
		}
	}
	
}
