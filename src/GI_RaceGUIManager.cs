/*
 * Runs the race-screen GUI for a multiplication quiz that steers the race: each question shows
 * "nr1 x nr2" with five answer buttons, and the player's choice retunes the cars. Awake finds the
 * player car (tag "eu") and the rival cars (tag "masini"), applies the slowed setup and builds the
 * first question for GI_SceneManager_QuickRace.selectedRace. A right answer calls MaresteViteza, a
 * wrong one calls MicsoreazaViteza, and either one starts a 7-second coroutine that falls back to
 * the slowed setup. OnGUI also draws the pause menu, position, countdown, finish message, message
 * queue and a speedometer sized to the screen width. SetActor must be called before anything is
 * drawn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The virtual layout is 1680x1050; OnGUI scales it to the real screen, except for the speedometer,
/// which is drawn in real pixels.
/// </summary>
public class GI_RaceGUIManager : MonoBehaviour
{
	void Awake()
	{
		// A top banner is built and given a default ad request on every wake; the view is kept
		// only in a local.
		GoogleMobileAds.Api.BannerView banner =  new GoogleMobileAds.Api.BannerView("ca-app-pub-0000000000000000/0000000000", GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Top);
		GoogleMobileAds.Api.AdRequest request = new GoogleMobileAds.Api.AdRequest.Builder().Build();
		banner.LoadAd(request);

		// Both lookups must run before MicsoreazaViteza below, which writes to these objects' Car
		// and GI_RaceDriverAIController components and throws if either component is missing.
		masinamea = (GameObject.FindGameObjectWithTag("eu"));

		masini = GameObject.FindGameObjectsWithTag("masini");
		DificultFoarteUsor();
		TrackManager = GI_RaceTrackManager.Instance;
		GameManager = GI_GameManager.Instance;
		CurrentMessage = null;
		MessageTimer = 0;
		MessageSize = Vector2.zero;	
		Messages.Clear();	
		RacePaused = false;
		// Reads the stored mirror setting with 0 as the default; OnGUI hides the mirror when it
		// equals GI_MirrorQuality.Off.
		MirrorQuality = (GI_MirrorQuality)PlayerPrefs.GetInt("Mirror Quality", 0);
		if(GameManager)
		{
			// With no game manager, RenderGUI keeps its field default of true.
			RenderGUI = GameManager.RenderRaceGUI;
		}
		// The race starts with the player slowed and the rivals boosted until a correct answer.
		MicsoreazaViteza();
		// Replaces the question that DificultFoarteUsor built above whenever selectedRace is 1 to
		// 4; any other value keeps that question.
		setnr1nr2();
	}

	/// <summary>
	/// Easiest level. Random.Range with ints excludes its upper bound, so nr1 is 2..5, nr2 is 1..4
	/// and the distractors are 2..21.
	/// </summary>
	public void DificultFoarteUsor()
	{
		nr1=Random.Range(2,6);
		nr2=Random.Range(1,5);
		do
		{
			for(int i=0; i<5; ++i)
			{
			optiuni[i]=Random.Range(2,22);

			}
			// One random slot is overwritten with the product, so the correct answer is always
			// among the choices.
			int j=Random.Range(0,5);
			optiuni[j]=nr1*nr2;
			hash = new HashSet <int> (optiuni);
		}while(hash.Count <5);
		// Writes the five distinct values back over optiuni. HashSet does not promise an order, so
		// the correct answer's slot can move; exactly one slot holds it.
		hash.CopyTo(optiuni);
	}

	/// <summary>
	/// nr1 is 6..9 and nr2 is 2..5, so the product is 12..45; distractors are drawn from 12..44.
	/// </summary>
	public void DificultUsor()
	{
		nr1=Random.Range(6,10);
		nr2=Random.Range(2,6);
		do
		{
			for(int i=0; i<5; ++i)
			{
				optiuni[i]=Random.Range(12,45);
				
			}
			int j=Random.Range(0,5);
				optiuni[j]=nr1*nr2;
			hash = new HashSet <int> (optiuni);
		}while(hash.Count <5);
		hash.CopyTo(optiuni);
	}
	/// <summary>
	/// Both factors are 6..9, so the product is 36..81.
	/// </summary>
	public void DificultMediu()
	{
		nr1=Random.Range(6,10);
		nr2=Random.Range(6,10);
		do
		{
			for(int i=0; i<5; ++i)
			{
				// Distractors stay near the answer: for 7 x 8 = 56 they come from 46..65.
				optiuni[i]=Random.Range(nr1*nr2-10,nr1*nr2+10);
				
			}
			int j=Random.Range(0,5);
			optiuni[j]=nr1*nr2;
			hash = new HashSet <int> (optiuni);
		}while(hash.Count <5);
		hash.CopyTo(optiuni);
	}
	/// <summary>
	/// nr1 is 11..19 and nr2 is 6..9, giving products 66..171.
	/// </summary>
	public void DificultGreu()
	{
		nr1=Random.Range(11,20);
		nr2=Random.Range(6,10);
		// Last digit of the product, copied onto every distractor so that it cannot give the
		// answer away.
		int u=nr1*nr2%10;
		do
		{
			for(int i=0; i<5; ++i)
			{
				// Example: 12 x 7 = 84 gives u = 4, so distractors are 74, 84, ..., 174. The value
				// equal to the answer is dropped by the distinctness check.
				optiuni[i]=Random.Range(7,18)*10+u;
				
			}
			int j=Random.Range(0,5);
			optiuni[j]=nr1*nr2;
			hash = new HashSet <int> (optiuni);
		}while(hash.Count <5);
		hash.CopyTo(optiuni);
	}

	/// <summary>
	/// Both factors are 11..19 (products 121..361). Distractors are 120+u..370+u, again ending in
	/// the product's last digit.
	/// </summary>
	public void DificultFoarteGreu()
	{
		nr1=Random.Range(11,20);
		nr2=Random.Range(11,20);
		int u=nr1*nr2%10;
		do
		{
			for(int i=0; i<5; ++i)
			{
				optiuni[i]=Random.Range(12,38)*10+u;
				
			}
			int j=Random.Range(0,5);
			optiuni[j]=nr1*nr2;
			hash = new HashSet <int> (optiuni);
		}while(hash.Count <5);
		hash.CopyTo(optiuni);
	}
	
	/// <summary>
	/// Null messages are ignored. High-priority messages, and messages from the player's own
	/// controller, replace the shown message at once and restart its timer. All others wait in the
	/// FIFO queue that OnGUI drains.
	/// </summary>
	public void EnqueueMessage(GI_GUIMessageInfo messageInfo, GI_GUIMessagePriority priority = GI_GUIMessagePriority.Normal)
	{
		if(messageInfo != null)
		{
			if(priority != GI_GUIMessagePriority.Normal || messageInfo.TheController == Actor)
			{
				CurrentMessage = messageInfo;
				MessageTimer = 0;
			}
			else
			{
				Messages.Enqueue(messageInfo);
			}
		}
	}
	
	public void SetGUILayout(bool showGauges, bool showRaceStats, bool showMirror)
	{
		this.ShowGauges = showGauges;
		this.ShowRaceStats = showRaceStats;
		this.ShowMirror = showMirror;
	}
	
	/// <summary>
	/// Sets the controller and its Car together. OnGUI draws nothing while either is null, and the
	/// speedometer reads health from TheCar.
	/// </summary>
	public void SetActor(GI_RaceDriverAbstractController actor)
	{
		Actor = actor;
		TheCar = actor.GetComponent<Car>();
	}
	
	/// <summary>
	/// Maps selectedRace 0..4 to the five levels; each call rolls new factors and choices.
	/// </summary>
	public void setnr1nr2()
	{
		if(GI_SceneManager_QuickRace.selectedRace==0) DificultFoarteUsor();
		if(GI_SceneManager_QuickRace.selectedRace==1) DificultUsor();
		if(GI_SceneManager_QuickRace.selectedRace==2) DificultMediu();
		if(GI_SceneManager_QuickRace.selectedRace==3) DificultGreu();
		if(GI_SceneManager_QuickRace.selectedRace==4) DificultFoarteGreu();
		
	}
	/// <summary>
	/// Only records the flag; OnGUI reads it on the next GUI pass to show the pause panel.
	/// </summary>
	public void Pause(bool pause)
	{
		RacePaused = pause;
	}
	/// <summary>
	/// Checks the button stored in selectie against the product, applies the matching car setup,
	/// then builds a new question at the same level.
	/// </summary>
	public void verifica()
	{
		if(nr1*nr2==optiuni[selectie]) {MaresteViteza();}else
		{MicsoreazaViteza();}
		setnr1nr2();

		// Stopping by name before starting restarts the 7-second window, so a quick second answer
		// is not cut short by an older timer.
		StopCoroutine("franeaza");
		StartCoroutine("franeaza");
		}

	/// <summary>
	/// After 7 seconds the slowed setup is applied again, so a correct answer's boost lasts at most
	/// that long.
	/// </summary>
	IEnumerator franeaza()
	{
		yield return new WaitForSeconds(7);
		MicsoreazaViteza();
	}

	/// <summary>
	/// Runs several times a frame, once for each GUI event. Button clicks and the message timer
	/// depend on that.
	/// </summary>
	void OnGUI()
	{
		if(!Actor || !TheCar || !TrackManager || !RenderGUI)
		{
			return;
		}
		
		// If SetGUILayout has enabled nothing and the race is not paused, even the answer buttons
		// are hidden.
		if(!ShowGauges && !ShowMirror && !ShowRaceStats && !RacePaused)
		{
			return;
		}

		Screen.showCursor = true;
		GUI.skin = RaceSkin;

		GI_RaceTrackManager_CompetitorInfo competitorInfo = TrackManager.GetCompetitorInfo(Actor.TrackManagerID);

		if(competitorInfo == null)
		{
			Debug.Log("GUI Error: Driver Info could not be fetched from the Track Manager. Track Manager returned null!");
			return;
		}

		GI_GameManager_RaceType raceType = GI_GameManager_RaceType.Race;
		if(GameManager != null)
		{
			raceType = GameManager.RaceType;
		}

		// Example: a 1280x800 screen gives scales of about 0.762 and 0.762, so a button at x=620
		// lands near x=472.
		float scaleX = (float)Screen.width / 1680;
		float scaleY = (float)Screen.height / 1050;
		Matrix4x4 guiMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(scaleX, scaleY, 1.0f));
		
		// Five 180-wide buttons spaced 200 apart along the bottom. The button's index becomes
		// selectie before verifica reads it.
		for(int i=0;i<5;i++){
			if(GUI.Button(new Rect(i*200+20,920,180,110),optiuni[i].ToString())){
				audio.Play();
				selectie=i;
				verifica();
				}}
		
		// Reloads the whole "Quick Race" scene, which runs Awake again and so restores the slowed
		// setup and a new question.
		if(GUI.Button(new Rect(1180,300,480,110),"Restart Race")){
			audio.Play();
			Application.LoadLevel("Quick Race");
		}


		
		// The pause panel replaces the rest of the HUD; the matrix is restored before the early
		// return.
		if(RacePaused)
		{
			Screen.showCursor = true;	

			if(HeaderGraphic != null)
			{
				GUI.DrawTexture(new Rect(0, 0, 1680, 351), HeaderGraphic);
			}
			
			Rect pauseScreenRect = new Rect(640, 425, 400, 420);
			GUI.Box(pauseScreenRect, "Race Paused");
			GUI.BeginGroup(pauseScreenRect);
			
			string actionString;
			if(raceType == GI_GameManager_RaceType.Qualify)
			{
				actionString = "Qualifying";
			}
			else
			{
				actionString = "Racing";
			}
			
			if(GUI.Button(new Rect(40, 90, 320, 40), "Continue " + actionString))
			{
				TrackManager.PauseRace(false);
			}
			
			if(GUI.Button(new Rect(40, 150, 320, 40), "Reset Car"))
			{
				TrackManager.ResetCar(Actor.TrackManagerID);
				TrackManager.PauseRace(false);
			}
			
			if(GUI.Button(new Rect(40, 210, 320, 40), "Retire from " + actionString))
			{
				// QuickRace and Race retire by the actor's ID, Qualify retires without one, and
				// other race types do nothing.
				switch(raceType)
				{
				case GI_GameManager_RaceType.QuickRace:
				case GI_GameManager_RaceType.Race:
					TrackManager.RetireFromRace(Actor.TrackManagerID);
					break;
				case GI_GameManager_RaceType.Qualify:
					TrackManager.RetireFromQualifying();
					break;
				}
				
			}
			
			if(GUI.Button(new Rect(40, 270, 320, 40), "Restart " + actionString))
			{
				if(GameManager)
				{
					GameManager.StartRace(GameManager.RaceType);
				}
			}
			
			if(GUI.Button(new Rect(40, 330, 320, 40), "Quit game"))
			{
				if(GameManager)
				{
					GameManager.ShowMainMenu();
				}
			}
			
			GUI.EndGroup();
			GUI.matrix = guiMatrix;
			return;
		}
		
		int laps = competitorInfo.GetLap();
		int numLaps = TrackManager.GetTotalLaps();
		// Clamps the lap shown after the finish so it never exceeds the total, for example 4 of 3
		// becomes 3.
		if(laps > numLaps)
		{
			laps = numLaps;
		}

		float bestLapTime = competitorInfo.GetBestLapTime();
		// A best lap of positive infinity, meaning none recorded yet, is shown as zero.
		string bestLapTimeString = GI_StringUtility.FormatTime(bestLapTime == float.PositiveInfinity ? 0.0f : bestLapTime);
		string lapTimeString = GI_StringUtility.FormatTime(competitorInfo.GetCurrentLapTime());
		
		int pos = competitorInfo.GetPosition();
		int finalPos = competitorInfo.GetFinalPosition();
		this.mypos=pos;

        string distanceGauge;
        string distanceGaugeMax;
        if (GameManager && GameManager.RaceType != GI_GameManager_RaceType.Qualify)
        {
            // 0.0006213712 is the metre-to-mile factor, so 23000 becomes "14.29"; the labels show
            // "---" in qualifying or with no game manager.
            distanceGauge = string.Format("{0:0.00}", competitorInfo.GetTotalDistance() * 0.0006213712f); 
            distanceGaugeMax = string.Format("{0:0.00}", TrackManager.GetRaceLength() * 0.0006213712f);
		}
		else
		{
            distanceGauge = "---";
            distanceGaugeMax = "---";
		}

		string distanceTravelledString = distanceGauge + " \\ " + distanceGaugeMax;  // 14.3 \ 25.5 mi

		int numDrivers = TrackManager.Competitors.Count;

		GUI.BeginGroup(Group1_ScreenRect);
			// The skin's styles are shared and Group2 below sets them to UpperRight, so they are
			// reset to UpperLeft on every pass before the question is drawn.
			GUI.skin.customStyles[2].alignment = TextAnchor.UpperLeft;
			GUI.skin.customStyles[3].alignment = TextAnchor.UpperLeft;
			// The shadow copy is drawn first, 4 pixels down and right, so the main label lies on
			// top.
			GUI.Label(CurrentLapShadow_ScreenRect, nr1.ToString() + " x " + nr2.ToString(), GUI.skin.customStyles[3]);
			GUI.Label(CurrentLap_ScreenRect, nr1.ToString()  + " x " + nr2.ToString(), GUI.skin.customStyles[2]);
		GUI.EndGroup();
	
		GUI.BeginGroup(Group2_ScreenRect);
			GUI.skin.customStyles[2].alignment = TextAnchor.UpperRight;
			GUI.skin.customStyles[3].alignment = TextAnchor.UpperRight;
			GUI.Label(PositionShadow_ScreenRect, "POS " + pos + " / " + numDrivers, GUI.skin.customStyles[3]);
			GUI.Label(Position_ScreenRect, "POS " + pos + " / " + numDrivers, GUI.skin.customStyles[2]);
		GUI.EndGroup();

		if(CountdownTexture != null)
		{
			int countdown = TrackManager.GetRaceCountdown();
			// Only the values 0..3 are drawn, each from its own quadrant of CountdownTexture.
			if(countdown > -1 && countdown < 4)
			{
				GUI.DrawTextureWithTexCoords(new Rect(584, 269, 512, 512), CountdownTexture, Countdown_TexRectArray[Mathf.Max(0, countdown)]);
				// CurrentCountdown starts at -1, so the first value shown plays its sound, and
				// each later value plays once when it changes.
				if(CurrentCountdown != countdown)
				{
					CurrentCountdown = countdown;
					if(GI_AudioManager.Instance)
					{
						GI_AudioManager.Instance.Play("Race Countdown " + countdown, Vector3.zero, 1.0f, GI_AudioTrack.Scene);
					}
				}
			}
		}

		//draw rearview mirror
		if(ShowMirror && MirrorQuality != GI_MirrorQuality.Off)
		{ 
			GUI.DrawTexture(RearViewMirror_ScreenRect, RearViewMirror); 
		}

		//if the competitor has finished, show the finish position graphic
		if(finalPos > 0)
		{
			if(ChequeredFlag)
			{
				GUI.DrawTexture(ChequeredFlag_ScreenRect, ChequeredFlag);
			}
			
			// Positions 1-3, 4-6 and 7-10 each get their own heading, and 11 or worse gets the
			// "OUCH!" text.
			switch (finalPos)
			{
			case 1:
			case 2:
			case 3:
				GUI.Label(FinishPosition_ScreenRect, "Congratulations\n" + GI_StringUtility.FormatPosition(finalPos), GUI.skin.customStyles[12]);
				break;
			case 4:
			case 5:
			case 6:
				GUI.Label(FinishPosition_ScreenRect, "Well Done\n" + GI_StringUtility.FormatPosition(finalPos), GUI.skin.customStyles[12]);
				break;
			case 7:
			case 8:
			case 9:
			case 10:
				GUI.Label(FinishPosition_ScreenRect, "You placed\n" + GI_StringUtility.FormatPosition(finalPos), GUI.skin.customStyles[12]);
				break;
			default:
				GUI.Label(FinishPosition_ScreenRect, "OUCH! You placed\n" + GI_StringUtility.FormatPosition(finalPos), GUI.skin.customStyles[12]);
				break;
			}
		}
		
		GUI.BeginGroup(Group3_ScreenRect);
		
		// Builds a five-place window around pos. Example with pos=1 of 10: min 1, max 3, then
		// pos-posMin=0 adds 2 to give 1..5. With pos=10: min 8, max 10, so posMin drops to 6.
		int posMin = Mathf.Max(pos-2, 1);
		int posMax = Mathf.Min(pos+2, numDrivers);
		if(pos - posMin < 2)
		{
			posMax += 2 - (pos - posMin);
		}
		else if(posMax - pos < 2)
		{
			posMin -= 2 - (posMax - pos);
		}
		
		
		GUI.EndGroup();
		
		// Uses the size measured on an earlier pass, centred on x=840, the middle of the 1680
		// layout.
		if(CurrentMessage != null)
		{
			GUI.Label(new Rect(840 - MessageSize.x/2, 234, MessageSize.x, MessageSize.y), new GUIContent(CurrentMessage.TheMessage), GUI.skin.customStyles[4]);
		}


		//restore the GUI matrix
		GUI.matrix = guiMatrix;
		
		// Draw the speedo gauge
		if(Screen.width <= 1024)
		{
			// The speedometer needs the real screen matrix, so it is chosen by the real width: up
			// to 1024, up to 1680, or larger.
			DisplaySpeedo_LowRes(distanceTravelledString);
		}
		else if (Screen.width <= 1680)
		{
			DisplaySpeedo_MedRes(distanceTravelledString);
		}
		else
		{
			DisplaySpeedo_HiRes(distanceTravelledString);
		}
		
		//message queue manager
		if(CurrentMessage != null)
		{
			if(MessageTimer == 0)
			{
				// The size is measured while the timer is still 0, before the first repaint adds
				// time.
				MessageSize = GUI.skin.customStyles[4].CalcSize(new GUIContent(CurrentMessage.TheMessage));
			}
			else if(MessageTimer > CurrentMessage.TheDuration)
			{
				CurrentMessage = null;
			}
		}
		// OnGUI runs for several events a frame; the timer advances on the repaint alone.
		if(Event.current.type == EventType.Repaint)
			MessageTimer += Time.deltaTime;
		// A new message is taken only once the current one has expired or been cleared, so queued
		// messages show one after another.
		if(CurrentMessage == null && Messages.Count > 0)
		{
			CurrentMessage = Messages.Dequeue();
			MessageTimer = 0;
		}
	}

   /// <summary>
   /// Boosts the player (skill 10, full health, top speed 180) and weakens the rivals in tag order.
   /// </summary>
   public  void MaresteViteza()
	{
		int k=1;
		masinamea.GetComponent<GI_RaceDriverAIController>().SkillLevel=10;
		masinamea.GetComponent<Car>().EngineHealth=100.0f;
		masinamea.GetComponent<Car>().SteeringHealth=100.0f;
		masinamea.GetComponent<Car>().BrakingHealth=100.0f;
		masinamea.GetComponent<Car>().topSpeed=180.0f;
		foreach(GameObject g in masini)
		{
			g.GetComponent<GI_RaceDriverAIController>().SkillLevel=5;
			g.GetComponent<Car>().EngineHealth=97.0f-k;
			g.GetComponent<Car>().SteeringHealth= 97.0f-k;
			g.GetComponent<Car>().BrakingHealth=97.0f;
			// k rises after each rival, so the first gets health 96 and top speed 108, the second
			// 95 and 106, and so on.
			g.GetComponent<Car>().topSpeed=110 - 2*k++;
		}
	}
	
   /// <summary>
   /// Slows the player and boosts the rivals. The race starts in this state, and it returns after
   /// wrong answers and each 7-second timeout.
   /// </summary>
   public  void MicsoreazaViteza()
	{
		int k=1;
		// Integer division: k is 1, so k/2 is 0 and the player's skill is 7.
		masinamea.GetComponent<GI_RaceDriverAIController>().SkillLevel=7 - k/2;
		masinamea.GetComponent<Car>().EngineHealth=92.0f;
		masinamea.GetComponent<Car>().SteeringHealth=92.0f;
		masinamea.GetComponent<Car>().BrakingHealth=95.0f;
		masinamea.GetComponent<Car>().topSpeed=90.0f;
		foreach(GameObject g in masini)
		{
			g.GetComponent<GI_RaceDriverAIController>().SkillLevel=10;
			g.GetComponent<Car>().EngineHealth=100.0f - k/2;
			g.GetComponent<Car>().SteeringHealth=100.0f - k/2;
			g.GetComponent<Car>().BrakingHealth=100.0f;
			// Health uses integer k/2 (100, 99, 99, 98 ...) and top speed falls by 8 per rival:
			// 172, 164, 156. With 15 rivals the last gets 60.
			g.GetComponent<Car>().topSpeed=180 - 8* k++;
		}
	}





	/// <summary>
	/// Draws in real pixels near the bottom-right corner. Each light is red below 30 health, amber
	/// below 75 and green otherwise; for example engine 50 is amber.
	/// </summary>
	private void DisplaySpeedo_LowRes(string distanceGauge)
	{
		Vector2 SpeedoTexSize = new Vector2(188, 171);
		Vector2 SpeedoTexPos = new Vector2(Screen.width - 116, Screen.height - 96);
		Rect SpeedoRect = new Rect(SpeedoTexPos.x - SpeedoTexSize.x * 0.5f, SpeedoTexPos.y - SpeedoTexSize.y * 0.5f, SpeedoTexSize.x, SpeedoTexSize.y);
		Vector2 NeedlePivotPoint = new Vector2(SpeedoRect.xMin + SpeedoRect.width * 0.5f, SpeedoRect.yMin + 93);
		
		GUI.DrawTexture(SpeedoRect, SpeedoLOW);
		
		GUI.BeginGroup(SpeedoRect, string.Empty);
		GUI.Label(new Rect(54, 63, 78, 13), distanceGauge, GUI.skin.customStyles[7]);
		
		float steeringHP;
		float engineHP;
		float brakingHP;
		TheCar.GetHealth(out steeringHP, out engineHP, out brakingHP);
		
		if(engineHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_LOW, SpeedoGaugesLOW, EngineLight_TexRect_RED);
		}
		else if (engineHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_LOW, SpeedoGaugesLOW, EngineLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_LOW, SpeedoGaugesLOW, EngineLight_TexRect_GREEN);
		}
		
		if(brakingHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_LOW, SpeedoGaugesLOW, BrakingLight_TexRect_RED);
		}
		else if (brakingHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_LOW, SpeedoGaugesLOW, BrakingLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_LOW, SpeedoGaugesLOW, BrakingLight_TexRect_GREEN);
		}
		
		if(steeringHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_LOW, SpeedoGaugesLOW, SteeringLight_TexRect_RED);
		}
		else if(steeringHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_LOW, SpeedoGaugesLOW, SteeringLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_LOW, SpeedoGaugesLOW, SteeringLight_TexRect_GREEN);
		}
		GUI.EndGroup();
		
		Matrix4x4 guiMatrix = GUI.matrix;
		// The needle turns 273 degrees at 190 mph, so 95 mph gives 136.5 degrees. The matrix is
		// saved and restored so that the rotation affects only the needle.
		GUIUtility.RotateAroundPivot(273 * (Mathf.Abs(Actor.GetCurrentMPH()) / 190), NeedlePivotPoint);
		GUI.DrawTexture(SpeedoRect, SpeedoNeedleLOW);
		GUI.matrix = guiMatrix;
	}
	
	
	private void DisplaySpeedo_MedRes(string distanceGauge)
	{
		Vector2 SpeedoTexSize = new Vector2(253, 230);
		Vector2 SpeedoTexPos = new Vector2(Screen.width - 155, Screen.height - 130);
		Rect SpeedoRect = new Rect(SpeedoTexPos.x - SpeedoTexSize.x * 0.5f, SpeedoTexPos.y - SpeedoTexSize.y * 0.5f, SpeedoTexSize.x, SpeedoTexSize.y);
		Vector2 NeedlePivotPoint = new Vector2(SpeedoRect.xMin + SpeedoRect.width * 0.5f, SpeedoRect.yMin + 125);
		
		GUI.DrawTexture(SpeedoRect, SpeedoMED);
		
		GUI.BeginGroup(SpeedoRect, string.Empty);
		
		GUI.Label(new Rect(87, 89, 78, 13), distanceGauge, GUI.skin.customStyles[6]);
		
		float steeringHP;
		float engineHP;
		float brakingHP;
		TheCar.GetHealth(out steeringHP, out engineHP, out brakingHP);
		
		if(engineHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_MED, SpeedoGaugesMED, EngineLight_TexRect_RED);
		}
		else if (engineHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_MED, SpeedoGaugesMED, EngineLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_MED, SpeedoGaugesMED, EngineLight_TexRect_GREEN);
		}
		
		if(brakingHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_MED, SpeedoGaugesMED, BrakingLight_TexRect_RED);
		}
		else if (brakingHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_MED, SpeedoGaugesMED, BrakingLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_MED, SpeedoGaugesMED, BrakingLight_TexRect_GREEN);
		}
		
		if(steeringHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_MED, SpeedoGaugesMED, SteeringLight_TexRect_RED);
		}
		else if(steeringHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_MED, SpeedoGaugesMED, SteeringLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_MED, SpeedoGaugesMED, SteeringLight_TexRect_GREEN);
		}
		
		GUI.EndGroup();
		
		// Unlike the other two sizes, this needle is smoothed: each GUI pass moves Speed 1% of the
		// way toward the current mph, so it lags behind sudden changes.
		Speed = Mathf.Lerp(Speed, Mathf.Abs(Actor.GetCurrentMPH()), 0.01f);
		Matrix4x4 guiMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(273 * (Speed / 190), NeedlePivotPoint);
		GUI.DrawTexture(SpeedoRect, SpeedoNeedleMED);
		GUI.matrix = guiMatrix;
	}
	
	
	private void DisplaySpeedo_HiRes(string distanceGauge)
	{
		Vector2 SpeedoTexSize = new Vector2(289, 263);
		Vector2 SpeedoTexPos = new Vector2(Screen.width - 170, Screen.height - 145);
		Rect SpeedoRect = new Rect(SpeedoTexPos.x - SpeedoTexSize.x * 0.5f, SpeedoTexPos.y - SpeedoTexSize.y * 0.5f, SpeedoTexSize.x, SpeedoTexSize.y);
		Vector2 NeedlePivotPoint = new Vector2(SpeedoRect.xMin + SpeedoRect.width * 0.5f, SpeedoRect.yMin + 142);
		
		GUI.DrawTexture(SpeedoRect, SpeedoHIGH);
		
		GUI.BeginGroup(SpeedoRect, string.Empty);
		
		GUI.Label(new Rect(106, 102, 78, 13), distanceGauge, GUI.skin.customStyles[8]);
		
		float steeringHP;
		float engineHP;
		float brakingHP;
		TheCar.GetHealth(out steeringHP, out engineHP, out brakingHP);
		
		if(engineHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_HIGH, SpeedoGaugesHIGH, EngineLight_TexRect_RED);
		}
		else if (engineHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_HIGH, SpeedoGaugesHIGH, EngineLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(EngineLight_ScreenRect_HIGH, SpeedoGaugesHIGH, EngineLight_TexRect_GREEN);
		}
		
		if(brakingHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_HIGH, SpeedoGaugesHIGH, BrakingLight_TexRect_RED);
		}
		else if (brakingHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_HIGH, SpeedoGaugesHIGH, BrakingLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(BrakingLight_ScreenRect_HIGH, SpeedoGaugesHIGH, BrakingLight_TexRect_GREEN);
		}
		
		if(steeringHP < 30.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_HIGH, SpeedoGaugesHIGH, SteeringLight_TexRect_RED);
		}
		else if(steeringHP < 75.0f)
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_HIGH, SpeedoGaugesHIGH, SteeringLight_TexRect_AMBER);
		}
		else
		{
			GUI.DrawTextureWithTexCoords(SteeringLight_ScreenRect_HIGH, SpeedoGaugesHIGH, SteeringLight_TexRect_GREEN);
		}
		
		GUI.EndGroup();
		
		Matrix4x4 guiMatrix = GUI.matrix;
		GUIUtility.RotateAroundPivot(273 * (Mathf.Abs(Actor.GetCurrentMPH()) / 190), NeedlePivotPoint);
		GUI.DrawTexture(SpeedoRect, SpeedoNeedleHIGH);
		GUI.matrix = guiMatrix;
	}


	/// <summary>
	/// Cached in Awake from the singletons; OnGUI skips drawing while TrackManager is null.
	/// </summary>
	private GI_RaceTrackManager TrackManager;
	private GI_GameManager GameManager;
	private GI_RaceDriverAbstractController Actor;
	private Car TheCar;
	private float Speed;

    public GUISkin RaceSkin;

    public GameObject masinamea;


	public Texture2D HeaderGraphic;
	public Texture2D ChequeredFlag;
	
	// Speedo textures
	public Texture2D SpeedoLOW;
	public Texture2D SpeedoMED;
	public Texture2D SpeedoHIGH;
	public Texture2D SpeedoNeedleLOW;
	public Texture2D SpeedoNeedleMED;
	public Texture2D SpeedoNeedleHIGH;
	public Texture2D SpeedoGaugesLOW;
	public Texture2D SpeedoGaugesMED;
	public Texture2D SpeedoGaugesHIGH;
	
	//Rear view mirror textures
	public Texture2D RearViewMirror;

	public Texture2D CountdownTexture;
	/// <summary>
	/// Last countdown value that played a sound; -1 means none has played yet.
	/// </summary>
	private int CurrentCountdown = -1;
	private bool RenderGUI = true ;

	private bool RacePaused;
	
	private bool ShowGauges;
	private bool ShowRaceStats;
	private bool ShowMirror;
	private GI_MirrorQuality MirrorQuality;
	
	/// <summary>
	/// FIFO of messages waiting behind CurrentMessage. MessageTimer counts seconds of repaint time
	/// for the shown one.
	/// </summary>
	private Queue<GI_GUIMessageInfo> Messages = new Queue<GI_GUIMessageInfo>();
	private GI_GUIMessageInfo CurrentMessage;
	private float MessageTimer;
	private Vector2 MessageSize = Vector2.zero;
	private int selectie;
	/// <summary>
	/// Replaced in Awake by every object tagged "masini"; the order found sets each rival's k in
	/// the two setup methods.
	/// </summary>
	public GameObject[] masini = new GameObject[15];

	public int timptrecut;
	public int	nr1;
	public int  nr2;
	public int  rezultat;
	public int mypos;

	private HashSet<int> hash;
	
	/// <summary>
	/// Countdown values 0..3 each map to one quadrant of CountdownTexture, in UV coordinates.
	/// </summary>
	private Rect[] Countdown_TexRectArray = new Rect[] {
		new Rect(0.5f, 0.0f, 0.5f, 0.5f),
		new Rect(0.0f, 0.0f, 0.5f, 0.5f),
		new Rect(0.5f, 0.5f, 0.5f, 0.5f),
		new Rect(0.0f, 0.5f, 0.5f, 0.5f) };
	
	// Low Res Speedo
	Rect EngineLight_ScreenRect_LOW = new Rect(50, 95, 28, 28);
	Rect BrakingLight_ScreenRect_LOW = new Rect(81, 112, 28, 28);
	Rect SteeringLight_ScreenRect_LOW = new Rect(108, 95, 28, 28);
	
	// Med Res Speedo
	Rect EngineLight_ScreenRect_MED = new Rect(74, 135, 34, 34);
	Rect BrakingLight_ScreenRect_MED = new Rect(110, 155, 34, 34);
	Rect SteeringLight_ScreenRect_MED = new Rect(146, 135, 34, 34);
	
	// HighRes Speedo
	Rect EngineLight_ScreenRect_HIGH = new Rect(76, 145, 42, 42);
	Rect BrakingLight_ScreenRect_HIGH = new Rect(124, 170, 42, 42);
	Rect SteeringLight_ScreenRect_HIGH = new Rect(167, 145, 42, 42);
	
	// Speedo Gauge LEDS
	Rect EngineLight_TexRect_RED = new Rect(0.000f, 0.000f, 0.3f, 0.3f);
	Rect EngineLight_TexRect_AMBER = new Rect(0.000f, 0.670f, 0.3f, 0.3f);
	Rect EngineLight_TexRect_GREEN = new Rect(0.000f, 0.363f, 0.3f, 0.3f);
	
	Rect BrakingLight_TexRect_RED = new Rect(0.350f, 0.000f, 0.3f, 0.3f);
	Rect BrakingLight_TexRect_AMBER = new Rect(0.350f, 0.670f, 0.3f, 0.3f);
	Rect BrakingLight_TexRect_GREEN = new Rect(0.350f, 0.363f, 0.3f, 0.3f);
	
	Rect SteeringLight_TexRect_RED = new Rect(0.700f, 0.000f, 0.3f, 0.3f);
	Rect SteeringLight_TexRect_AMBER = new Rect(0.700f, 0.670f, 0.3f, 0.3f);
	Rect SteeringLight_TexRect_GREEN = new Rect(0.700f, 0.363f, 0.3f, 0.3f);
	
	Rect FinishPosition_ScreenRect = new Rect(586, 497, 512, 256);
	Rect ChequeredFlag_ScreenRect = new Rect(584, 269, 512, 256);
	
	Rect Group1_ScreenRect = new Rect(10, 10, 600, 520);
	
	Rect CurrentLapShadow_ScreenRect = new Rect(4, 4, 600, 40);
	Rect CurrentLap_ScreenRect = new Rect(0, 0, 600, 40);
	
	Rect BestTimeShadow_ScreenRect = new Rect(2, 292, 600, 40);
	Rect BestTime_ScreenRect = new Rect(0, 290, 600, 40);
	
	Rect LapTimeShadow_ScreenRect = new Rect(2, 352, 600, 40);
	Rect LapTime_ScreenRect = new Rect(0, 350, 600, 40);
	
	Rect Group2_ScreenRect = new Rect(1070, 10, 600, 200);
	
	Rect PositionShadow_ScreenRect = new Rect(4, 4, 600, 40);
	Rect Position_ScreenRect = new Rect(0, 0, 600, 40);
	
	Rect RearViewMirror_ScreenRect = new Rect(540, 10, 600, 214);

	/// <summary>
	/// The five answer choices shown on the buttons; after each Dificult method they are distinct
	/// and exactly one equals nr1*nr2.
	/// </summary>
	int[] optiuni = new int[5];


	
	Rect Group3_ScreenRect = new Rect(1270, 125, 350, 175);
	

	
}
