using UnityEngine;

/// <summary>
/// Slides the "next tournament" and tournament name texts in from opposite sides, then blinks a
/// press-any-key prompt. Any key moves on to the next stage.
/// </summary>
public class GI_SceneManager_NextTournament : MonoBehaviour {

	public Transform NextTournamentText;
	/// <summary>
	/// Start offset from the text's placed position. The text slides from position plus offset back
	/// to where it was placed in the scene.
	/// </summary>
	public Vector3 NextTournamentOffset = new Vector3(-10, 0, 0);
	public AnimationCurve NextTournamentAnimCurve;
	
	public Transform TournamentNameText;
	public Vector3 TournamentNameOffset = new Vector3(10, 0, 0);
	public AnimationCurve TournamentNameAnimCurve;
	
	public GameObject PressAnyKeyObject;
	/// <summary>
	/// Seconds between visibility toggles. 0.5 gives a blink cycle of about one second.
	/// </summary>
	public float BlinkRate = 0.5f;
	public float BlinkTimer;
	
	/// <summary>
	/// Interpolator units per second. At 0.1, each slide takes about 10 seconds to run the curve
	/// from 0 to 1.
	/// </summary>
	public float NextTournamentAnimSpeed = 0.1f;
	public float TournamentNameAnimSpeed = 0.1f;
	
	private Vector3 NextTournamentTargetPos = Vector3.zero;
	private Vector3 NextTournamentSourcePos = Vector3.zero;
	private Vector3 TournamentNameTargetPos = Vector3.zero;
	private Vector3 TournamentNameSourcePos = Vector3.zero;
	
	private float TournamentNameInterpolator;
	private float NextTournamentInterpolator;
	
	private GI_GameManager GameManager;
	private GI_AudioManager AudioManager;
	
	void Awake () {
	
		GameManager = GI_GameManager.Instance;
		AudioManager = GI_AudioManager.Instance;
		
		if (AudioManager != null) {
		
			AudioManager.PlayMusic("Trophy Music", 4, false);
			
		} // end if
		
		if (GameManager != null && TournamentNameText != null) {

			TextMesh tm = TournamentNameText.GetComponent<TextMesh>();
			
			if (tm) {
			
				tm.text = GameManager.GetCurrentTournamentName();
				
			} // end if
		
		} // end if
		
		// move the get next tournament text to the left 10 units
		if (NextTournamentText != null) {
		
			// The placed position becomes the target, so the scene layout defines where the text
			// comes to rest.
			NextTournamentTargetPos = NextTournamentText.position;
			NextTournamentSourcePos = NextTournamentTargetPos + NextTournamentOffset;
			NextTournamentText.position = NextTournamentSourcePos;
		
		} // end if
		
				// move the tournament name text to the right 10 units
		if (TournamentNameText != null) {
		
			TournamentNameTargetPos = TournamentNameText.position;
			TournamentNameSourcePos = TournamentNameTargetPos + TournamentNameOffset;
			TournamentNameText.position = TournamentNameSourcePos;
		
		} // end if
		
		// turn off press any key object 
		if (PressAnyKeyObject) {
		
			// Hidden until the slide-in finishes. Update only starts toggling it once the
			// next-tournament text stops moving.
			PressAnyKeyObject.SetActive(false);
		
		} // end if
		
	} // end Awake
	
	void Update () {
	
		// we wait for the next tournament text to finish moving before 
		// blinking the press any key object
		bool showPressButton = true;
		
		// The interpolator stops advancing once it passes 1, which freezes the text at the curve's
		// value just past 1.
		if (TournamentNameText != null && TournamentNameInterpolator <= 1) {
		
			TournamentNameInterpolator += TournamentNameAnimSpeed * Time.deltaTime;
			TournamentNameText.position = Vector3.Lerp(TournamentNameSourcePos, TournamentNameTargetPos, TournamentNameAnimCurve.Evaluate(TournamentNameInterpolator));
			// The name text does not hold the prompt back. Only the next-tournament slide below
			// sets this to false.
			showPressButton = true;	
			
		} // end if

		if (NextTournamentText != null && NextTournamentInterpolator <= 1) {

			NextTournamentInterpolator += NextTournamentAnimSpeed * Time.deltaTime;
			NextTournamentText.position = Vector3.Lerp(NextTournamentSourcePos, NextTournamentTargetPos, NextTournamentAnimCurve.Evaluate(NextTournamentInterpolator));
			showPressButton = false;
													
		} // end if

		if (showPressButton && PressAnyKeyObject != null) {

			// do some fun blinking code
			BlinkTimer += Time.deltaTime;
			// Resetting to 0 drops any overshoot, so each interval is slightly longer than
			// BlinkRate.
			if (BlinkTimer > BlinkRate) {
				
				BlinkTimer = 0;
				PressAnyKeyObject.SetActive(!PressAnyKeyObject.activeSelf);
				
			}
		
		}
		
		// Not gated on the animations, so a key press skips the intro at any point.
		if (Input.anyKeyDown && GameManager != null) {
		
			GameManager.ShowNextStage();
		
		} // end if
		
	} // end Update
	
} // end GI_SceneManager_NextTournament
