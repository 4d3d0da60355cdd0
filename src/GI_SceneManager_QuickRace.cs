/*
 * Runs the quick race picker. Awake spawns one photo per race in banks of three and textures each
 * by name. Update raycasts from the mouse each frame: hovering a photo slides it forward and the
 * previous one back, and pressing Selection on it starts LoadQuickRace, which flies the photos
 * away and loads the race scene. The Next and Prev buttons page the camera between banks through
 * NextBank, wrapping at either end. The CameraMoving and Loading flags, shared with the
 * coroutines, block paging or input while one runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GI_SceneManager_QuickRace : MonoBehaviour {
	
	public int PhotosPerGroup = 3;
	public Vector3 PhotoSpacing = new Vector3(10, 0, 0);
	public Vector3 GroupSpacing = new Vector3(100, 0, 0);
	
	public GameObject PhotoPrefab;
	
	public List<Texture2D> PhotoTextures = new List<Texture2D>();
	private List<GameObject> PhotoObjects = new List<GameObject>();
	
	public Transform CameraTransform;
	public TextMesh ShowingRacesText;
	public TextMesh SelectARaceText;
	
	public GameObject NextButtonObject;
	public GameObject PrevButtonObject;
	
	public Material NextButtonMaterial;
	public Material PrevButtonMaterial;
	
	public AnimationCurve Curve;
	
	private GameObject SelectedGameObject;
	
	private Vector3 CameraStartPos = Vector3.zero;
	private Vector3 CameraEndPos = Vector3.zero;
	
	private GI_GameManager GameManager;
	
	private bool CameraMoving = false;
	private bool Loading = false;
	
	private int BankBeingViewed = 0;
	private int RaceCount = 0;
	
	/// <summary>
	/// Index of the hovered photo, parsed from its object name; being static, it keeps its value
	/// across the scene load that LoadQuickRace starts.
	/// </summary>
	public static int selectedRace;
	
	
	/// <summary>
	/// Texture names to look for, one per race: "poza0" to "poza4", matched against the names of
	/// the PhotoTextures entries.
	/// </summary>
	private List<string> numepoze = new List<string>();


	void Awake() 
	{

		GameObject go = GameObject.Find("Audio Manager");
	
		if (go != null) {
	
			GameObject.Destroy(go);
		
		} 

		for(int a=0;a<5;a++)
		{
			numepoze.Add("poza"+a);
		}

		// Starting slot of the first photo; its z of -89 is the resting depth that
		// MovePhotoBackwards returns photos to.
		Vector3 nextPhotoPos = new Vector3(57.5f,-10.53758f, -89);
		
		CameraStartPos = Camera.mainCamera.transform.position;
		
		GI_AudioManager audioManager = GI_AudioManager.Instance;
		
		Debug.Log(GI_AudioManager.Instance);
		if (audioManager != null) {
		
			audioManager.SetTrackEnabled(GI_AudioTrack.Scene, false);
			audioManager.SetTrackEnabled(GI_AudioTrack.Track1, false);

			audioManager.SetTrackVolume(GI_AudioTrack.Music, 1);
			audioManager.PlayMusic("Game Music 2", 3, true);	
							
		} // end if
		
		if (PhotoPrefab != null) {
	
			int photosInGroup = 0;
			
				RaceCount = 5;
			
			// Position of the last bank: with 5 races, CeilToInt(5/3f) is 2, so the camera x is (2
			// - 1) * -270.88 = -270.88, one bank step of the same 270.88 width NextBank uses.
			CameraEndPos = new Vector3((Mathf.CeilToInt(RaceCount/3f) -1 ) * -270.88f, 0, 53.7f);
			
			for (int a = 0; a < RaceCount; a++) {
		
				string photoName = numepoze[a];
				
				GameObject localNewPhoto = Instantiate(PhotoPrefab, nextPhotoPos, Quaternion.identity) as GameObject;
						
				if (localNewPhoto) {
				
					PhotoObjects.Add(localNewPhoto);
					
					
					if (photoName!=null) {
					// The object is named by its index so Update can turn a raycast hit back into
					// a PhotoObjects entry with int.TryParse.
					localNewPhoto.name = a.ToString();
						foreach(Texture2D Poza in PhotoTextures)
						{
							if(Poza.name==photoName)
							{
								localNewPhoto.renderer.material.SetTexture("_MainTex", Poza);
								break;
							}
						}
							
					} // end if
				
				} // end if
				
				photosInGroup++;
				nextPhotoPos += PhotoSpacing;
				
				// After every third photo the extra GroupSpacing gap opens a new bank, so photos
				// 0-2 form bank 0 and 3-4 bank 1.
				if (photosInGroup > 2) {
				
					nextPhotoPos += GroupSpacing;
					photosInGroup = 0;
				} // end if
				
			} // end for
	
		} // end if
		
		if (ShowingRacesText != null) {
	
			// For bank 0 with 5 races this reads "Showing Races 1 - 3 / 5"; Min keeps the range
			// from passing RaceCount on a partly filled last bank.
			ShowingRacesText.text = "Showing Races " + (Mathf.Min((BankBeingViewed*3) + 1,RaceCount)) + " - " + (Mathf.Min((BankBeingViewed*3) + 3,RaceCount)) + " / " + RaceCount;
					
		} // end if
		
	} // end Awake
		
	void Update() {
	
		Debug.Log(GI_AudioManager.Instance);
		if (Loading) return;
		if (Input.GetButton("Menu")) {

			Loading = true;
			
		} // end if
		
		NextButtonMaterial.SetColor("_Color", Color.white);
		PrevButtonMaterial.SetColor("_Color", Color.white);
		
		RaycastHit hitInfo;

        //create a ray cast and set it to the mouses cursor position in game
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        if (Physics.Raycast(ray, out hitInfo))
        {
		
			switch(hitInfo.transform.name) {
			
			case "Next Button":
			{
			NextButtonMaterial.SetColor("_Color", Color.green);
			
			if (SelectedGameObject != null) {

				StopCoroutine("MovePhotoForward");

				StartCoroutine("MovePhotoBackwards", SelectedGameObject);
				
				SelectedGameObject = null;
			} // end if

			if (Input.GetButtonDown("Selection") && !CameraMoving) {
			
				// when we hit the max, we go back to the begining racebank, and slow down if we are going 180
				if (BankBeingViewed == Mathf.CeilToInt(RaceCount/3f)-1) {
				
					// Wraps to bank 0: with 5 races the last bank is 1, so direction -1 brings
					// BankBeingViewed to 0, and the slower 3-second move goes straight to
					// CameraStartPos.
					StartCoroutine(NextBank(-BankBeingViewed, CameraStartPos, 3));
					
				// going forwards to the next, speed up
				} else {
				
					StartCoroutine(NextBank(1, Vector3.zero, 1.5f));
					
				} // end if
				
			} // end if
			
			
			break;
			}
			
			
			case "Prev Button": {

			PrevButtonMaterial.SetColor("_Color", Color.green);
			
			if (SelectedGameObject != null) {

				StopCoroutine("MovePhotoForward");

				StartCoroutine("MovePhotoBackwards", SelectedGameObject);
				
				SelectedGameObject = null;
			} // end if

				
			if (Input.GetButtonDown("Selection") && !CameraMoving) {

				// when we hit the origin, we move to the ending rack ban
				if (BankBeingViewed == 0) {
				
					// Wraps from bank 0 to the last bank, moving directly to CameraEndPos and
					// adding the last bank index to BankBeingViewed.
					StartCoroutine(NextBank(Mathf.CeilToInt(RaceCount/3f)-1, CameraEndPos, 3));
					
				
				// going backwards to the next, speed up
				} else {
				
					StartCoroutine(NextBank(-1, Vector3.zero, 1.5f));
					
				} // end if
				
			} // end if
			
			

			
			break;
			}

			
			default:
			{
				// Any other hit is taken as a photo, its object name read back as the index set in
				// Awake.
				int.TryParse(hitInfo.transform.name, out selectedRace);
				
				if (PhotoObjects[selectedRace] != SelectedGameObject) {
				
					if (SelectedGameObject != null) {
					
						StopCoroutine("MovePhotoForward");
	
						StartCoroutine("MovePhotoBackwards", SelectedGameObject);
						
					} // end if
		
					SelectedGameObject = PhotoObjects[selectedRace];
					
					StartCoroutine("MovePhotoForward", SelectedGameObject);
				
				} else {
				
					// Pressing Selection on the photo already forward starts loading; both slide
					// coroutines are stopped first so none keep moving photos during the fly-in.
					if (Input.GetButtonDown("Selection")) {
						
						StopCoroutine("MovePhotoForward");
						StopCoroutine("MovePhotoBackwards");
						
						StartCoroutine(LoadQuickRace(SelectedGameObject));
						
					} // end if
					
				} // end if
				
				break;
			}
				
			} // end switch 
				
        } // end if

		
	} // end Update
	
	private IEnumerator LoadQuickRace(GameObject targetObject) {
	
		// Set before the fly-in, so Update starts nothing else meanwhile.
		Loading = true;
		const float period = 1;
		float timer = 0;
		
		Transform t = targetObject.transform;
		
		List<Transform> otherTransforms = new List<Transform>();
		List<Vector3> otherSrcPos = new List<Vector3>();
		
		Vector3 srcPos = t.position;
		Vector3 dstPos = CameraTransform.InverseTransformPoint(new Vector3(0, -7, 90)); // sometime this will change for viewing.  depends on orientation
		Vector3 otherDstPos = CameraTransform.InverseTransformPoint(new Vector3(0, 0, 190));
		
		int photoNumber = 0;
		int.TryParse(targetObject.name, out photoNumber);
		
		// Only the other photos of the bank on screen are moved: for bank 1 with 5 races the range
		// is indices 3 to 4.
		int currentBankStart = BankBeingViewed * 3;
		int currentBankEnd = Mathf.Min(currentBankStart + 3, RaceCount);
		
		for (int a = currentBankStart; a < currentBankEnd; a++) {
		
			if (PhotoObjects[a] != null && PhotoObjects[a] != targetObject) {
				
				otherTransforms.Add(PhotoObjects[a].transform); 
				otherSrcPos.Add(PhotoObjects[a].transform.position);
				
			} // end if
		
		} // end for
	
		if (ShowingRacesText) {
	
			ShowingRacesText.gameObject.SetActive(false);
			
		} // end if
		
		if (SelectARaceText) {
	
			SelectARaceText.gameObject.SetActive(false);
			
		} // end if
		
		while (timer < period) {
		
			timer+=Time.deltaTime;
			t.position = Vector3.Lerp(srcPos, dstPos, Curve.Evaluate(Mathf.Clamp01(timer/period)));
			
			for (int i = 0; i < otherTransforms.Count; i++) {
		
				// Each other photo gets a further 10 units of negative z by its list position, so
				// they end up staggered rather than stacked.
				otherTransforms[i].position = Vector3.Lerp(otherSrcPos[i], otherDstPos + new Vector3(0, 0, i*-10), Curve.Evaluate(Mathf.Clamp01(timer/period)));
				
			} // end for
			
			yield return null;
			
		} // end while
	
		// After the fly-in, a child named "Overlay Text" shows "Loading" before the level load.
		t = targetObject.transform.FindChild("Overlay Text");
		
		if (t != null) {
		
			TextMesh tm = t.GetComponent<TextMesh>();
		
			if (tm) {
			
				tm.text = "Loading";
				t.gameObject.SetActive(true);
				
			} // end if
		} // end if
		
		Application.LoadLevel("belis4");
		
	} // end LoadQuickRace
	
	private IEnumerator MovePhotoForward(GameObject targetObject) {

		const float period = 0.5f;
		float timer = 0;
		
		Transform t = targetObject.transform;
		
		Vector3 srcPos = t.position;
		Vector3 dstPos = new Vector3(srcPos.x, srcPos.y, -80);
		
		while (timer < period) {
		
			timer+=Time.deltaTime;
			t.position = Vector3.Lerp(srcPos, dstPos, Curve.Evaluate(Mathf.Clamp01(timer/period)));
			
			yield return null;
			
		} // end while
		
	}  // end MovePhotoForward
	
	private IEnumerator MovePhotoBackwards(GameObject targetObject) {

		const float period = 0.5f;
		float timer = 0;
		
		Transform t = targetObject.transform;
		
		Vector3 srcPos = t.position;
		Vector3 dstPos = new Vector3(srcPos.x, srcPos.y, -89);
		
		while (timer < period) {
		
			timer+=Time.deltaTime;
			t.position = Vector3.Lerp(srcPos, dstPos, Curve.Evaluate(Mathf.Clamp01(timer/period)));
			
			yield return null;
			
		} // end while
		
	}  // end MovePhotoBackwards
	
	private IEnumerator NextBank(int direction, Vector3 posOverride, float period = 1.5f) {

		CameraMoving = true;
	
		float timer = 0;

		Vector3 srcPos = CameraTransform.position;
		Vector3 dstPos = Vector3.zero;
		
		// allow for an override of the destination position
		if (posOverride == Vector3.zero) {

			dstPos = srcPos + (CameraTransform.right * 270.88f *  Mathf.Sign(direction));
			
		
		} else {
		
			dstPos = posOverride;
			
		} // end if
		
		while (timer < period) {
	
			timer += Time.deltaTime;
			CameraTransform.position = Vector3.Lerp(srcPos, dstPos, Curve.Evaluate(Mathf.Clamp01(timer/period)));

			yield return null;
		
		} // end while
		
		// BankBeingViewed only changes once the move ends, so the label and wrap checks in Update
		// see the old bank until then; CameraMoving keeps Update from starting another move
		// meanwhile.
		CameraMoving = false;
		BankBeingViewed += direction;
		
		if (ShowingRacesText != null) {
	
			ShowingRacesText.text = "Showing Races " + (Mathf.Min((BankBeingViewed*3) + 1,RaceCount)) + " - " + (Mathf.Min((BankBeingViewed*3) + 3,RaceCount)) + " / " + RaceCount;
					
		} // end if
		
	} // end NextBank
	
} // end GI_SceneManager_QuickRace
