/*
 * Moves one or more game cameras to follow players. Awake counts living players, and for two to
 * four of them in adventure outside a fight, or in the battle lobby, it splits the screen into
 * viewports by cloning camPrefab; otherwise it uses this object's camera alone. Every LateUpdate
 * each cam first updates its shake, then follows one of three paths: a custom goal, the
 * fly-through drift, or its targets (one target, the cam's own target in split screen, or the
 * whole group framed by one camera). AddTarget keeps targets and targetCreatures in step and gives
 * each target a cam in split screen. Shake offsets are added to whatever goal the move step
 * computes, and HandleDanger slows time and OnGUI draws dangerTex while a stunned creature moves
 * faster than its lethal velocity.
 */
using UnityEngine;
using System.Collections;

public class CameraController : MonoBehaviour {
	/// <summary>
	/// Current mode, read every frame by UpdateCam; change it through SetState so that mode's entry
	/// actions run.
	/// </summary>
	public State state;
	
	[System.Serializable]
	public class FlyThroughSettings {
		public Vector3 startFrom;
		public Vector3 move;
		public float duration;
		public GameObject[] levelTexts;
	}
	public FlyThroughSettings flyThrough;
	
	public GameObject startText;
	
	public float singleTargetDownwardRot = 5f;
	public Vector3 defaultDistance;
	/// <summary>
	/// Copy of defaultDistance with z forced to -17, built in Awake and used by every split-screen
	/// cam and by ResetDistance.
	/// </summary>
	Vector3 defaultSplitScreenDistance;
	public float maxScrollDistanceZ;
	public float minScrollDistanceZ;
	/// <summary>
	/// When true, no code here writes a camera rotation, though downwardRot is still smoothed.
	/// </summary>
	public bool dontModifyRot;
	
	public float closestDownwardRot = 5f;
	public float viewLimitUp; //stop cam when too far away from target
	/// <summary>
	/// Each Cam gets its own copy of these limits in Awake; in split screen the down limit comes
	/// from splitViewLimitDown instead of viewLimitDown.
	/// </summary>
	public float viewLimitDown;
	public float splitViewLimitDown;
	/// <summary>
	/// These min and max values are blended in MultipleTargetMove according to the largest gap
	/// between targets, measured against the two adaption thresholds below.
	/// </summary>
	public float maxDistanceZ;
	public float minDistanceZ;
	public float maxDistanceY;
	public float minDistanceY;
	public float minDistanceBetweenTargetsForCameraAdaption;
	public float maxDistanceBetweenTargetsForCameraAdaption;
	
	public Vector3 customSmoothTime;
	/// <summary>
	/// Per-axis SmoothDamp times for target following; MultipleTargetMove also uses the y value to
	/// smooth the rotation.
	/// </summary>
	public Vector3 smoothTime;
	public float maxSmoothSpeedUp = 25f;
	public float maxSmoothSpeedDown = 25f;
	/// <summary>
	/// Margin kept from the level borders, which run from 0 to lvl.sizeX and lvl.sizeY; Awake swaps
	/// in splitEdgesStop for split screen.
	/// </summary>
	public Vector2 edgesStop;
	public Vector2 splitEdgesStop;
	
	public Color ambientLight;
	
	public int deactivateAIAtDist = 40;
	
	LevelScript lvl;
	[HideInInspector]
	public Transform tf;
	/// <summary>
	/// Filled through AddTarget and emptied through RemoveTarget, which edit this array and
	/// targetCreatures together.
	/// </summary>
	public Transform[] targets = new Transform[0];
	CreatureScript[] targetCreatures = new CreatureScript[0]; //same order as targets
	/// <summary>
	/// Child of the camera at local zero that parents the spawned level and start texts so they
	/// follow the view.
	/// </summary>
	GameObject textObj;
	
	bool dangerMode;
	/// <summary>
	/// Time scale captured in Awake, restored once danger mode ends or through RestoreTimeScale.
	/// </summary>
	float originalTimeScale;
	
	[HideInInspector]
	public Cam[] cams = new Cam[1];
	
	/// <summary>
	/// Cam is a struct, so all code changes it in place through cams[num].field; a change made to a
	/// local copy would be lost.
	/// </summary>
	public struct Cam {
		public Vector3 distance;
		public Vector3 goalPos;
		public Vector3 goalOffset;
		public Vector3 velocity;
		public float downwardRot;
		public float rotVelocity;
		public bool shaking;
		/// <summary>
		/// Goal Y captured when a shake starts; SingleTargetMove keeps the goal at this height
		/// while shaking.
		/// </summary>
		public float wasAtY;
		public float shakeIntensity;
		public float shakeInterval;
		public float shakeSmooth;
		public Camera cam;
		public Transform tf;
		public Transform target;
		public float shakeTimer;
		public float stopShakeTime;
		/// <summary>
		/// When true, UpdateCam calls CustomMove toward the goalPos given by SetGoal instead of
		/// following targets.
		/// </summary>
		public bool custom;
		public Vector3 customSmooth;
		public float viewLimitUp;
		public float viewLimitDown;
	}
	
	public enum State {
		FLYTHROUGH, TARGETS
	}
	
	/// <summary>
	/// Assigned in Awake; the getter logs an error if it is read before then.
	/// </summary>
	private static CameraController instance;
	public static CameraController Instance {
		get {
			if (instance == null) {
				Debug.LogError("BEEB BOOP no lvl instance!");
			}
			return instance;
		}
	}
	
	[HideInInspector]
	public bool splitScreen;
	
	GameHandler gameHandler;
	
	void Awake () {
		instance = this;
		RenderSettings.ambientLight = ambientLight;
		originalTimeScale = Time.timeScale;
		
		defaultSplitScreenDistance = defaultDistance;
		defaultSplitScreenDistance.z = -17f;
		
		// This local hides the gameHandler field, which is only filled in Start; LateUpdate and
		// ShakeAllInRange need that field.
		GameHandler gameHandler = GameHandler.Instance;
		
		tf = transform;
		
		int playersToCamera = 0;
		
		// A slot counts unless its player has already spawned and has no lives left; slots above
		// GetAmountPlayers are counted as living.
		for (int i = 0; i < gameHandler.playersToSpawn; i++) {
			if (i < gameHandler.GetAmountPlayers()) {
				if (gameHandler.GetPlayer(i).GetComponent<DynamicObject>().GetLives() <= 0) {
					continue;
				}
			}
			
			playersToCamera += 1;
		}
		
		if (playersToCamera > 1) {
			if ((gameHandler.GetGameState() == GameState.ADVENTURE && gameHandler.levelProgress != GameHandler.LevelProgressState.FIGHT) || gameHandler.GetGameState() == GameState.BATTLE_LOBBY) {
				splitScreen = true;
				edgesStop = splitEdgesStop;
				
				if (playersToCamera > 2) {
					// With three or four viewports the frame rate target drops to 30; with two it
					// is 60.
					Application.targetFrameRate = 30;
				}
				else {
					Application.targetFrameRate = 60;
				}
				
				// Cam 0 is always this object's camera, and the rest are clones of camPrefab at
				// the same pose. Two cams split the screen into top and bottom halves, three use
				// two top quarters over a full-width bottom half, and four use quadrants; every
				// viewport uses a 45 degree field of view.
				switch (playersToCamera) {
				
					case 2:
						cams = new Cam[2];
						cams[0].tf = tf;
						cams[0].cam = camera;
						
						cams[0].cam.rect = new Rect(0,0.5f,1,0.5f);
						cams[0].cam.fieldOfView = 45;
						
						cams[1].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[1].cam = cams[1].tf.camera;
						cams[1].cam.rect = new Rect(0,0,1,0.5f);
						cams[1].cam.fieldOfView = 45;
						break;
					
					case 3:
						cams = new Cam[3];
						cams[0].tf = tf;
						cams[0].cam = camera;
						
						cams[0].cam.rect = new Rect(0,0.5f,0.5f,0.5f);
						cams[0].cam.fieldOfView = 45;
						
						cams[1].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[1].cam = cams[1].tf.camera;
						cams[1].cam.rect = new Rect(0.5f,0.5f,0.5f,0.5f);
						cams[1].cam.fieldOfView = 45;
						
						cams[2].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[2].cam = cams[2].tf.camera;
						cams[2].cam.rect = new Rect(0,0,1,0.5f);
						cams[2].cam.fieldOfView = 45;
						break;
						
					case 4:
						cams = new Cam[4];
						cams[0].tf = tf;
						cams[0].cam = camera;
						
						cams[0].cam.rect = new Rect(0,0.5f,0.5f,0.5f);
						cams[0].cam.fieldOfView = 45;
						
						cams[1].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[1].cam = cams[1].tf.camera;
						cams[1].cam.rect = new Rect(0.5f,0.5f,0.5f,0.5f);
						cams[1].cam.fieldOfView = 45;
						
						cams[2].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[2].cam = cams[2].tf.camera;
						cams[2].cam.rect = new Rect(0,0,0.5f,0.5f);
						cams[2].cam.fieldOfView = 45;
						
						cams[3].tf = ((GameObject)Instantiate(camPrefab, tf.position, tf.rotation)).transform;
						cams[3].cam = cams[3].tf.camera;
						cams[3].cam.rect = new Rect(0.5f,0,0.5f,0.5f);
						cams[3].cam.fieldOfView = 45;
						break;
				}
				
				// Every split cam gets the split distance and down limit, plus a culling mask that
				// hides the other players' inventory layers.
				for (int i = 0; i < cams.Length; i++) {
					cams[i].distance = defaultSplitScreenDistance;
					cams[i].viewLimitUp = viewLimitUp;
					cams[i].viewLimitDown = splitViewLimitDown;
					SetCamInventoryCulling(i);
				}
			}
			else {
				// Several players but no split screen: one shared camera, which later frames all
				// targets through MultipleTargetMove.
				cams[0].tf = tf;
				cams[0].distance = defaultDistance;
				cams[0].cam = camera;
				cams[0].viewLimitUp = viewLimitUp;
				cams[0].viewLimitDown = viewLimitDown;
			}
		}
		else {
			cams[0].tf = tf;
			cams[0].distance = defaultDistance;
			cams[0].cam = camera;
			cams[0].viewLimitUp = viewLimitUp;
			cams[0].viewLimitDown = viewLimitDown;
		}
		
		textObj = new GameObject("lvlText");
		textObj.transform.parent = tf;
		textObj.transform.rotation = Quaternion.identity;
		textObj.transform.localPosition = Vector3.zero;
	}
	
	/// <summary>
	/// Registers with GameHandler. A scene that starts in TARGETS snaps to its targets at once and
	/// spawns the start text. SetState(state) then repeats the current mode so its entry actions
	/// run; for FLYTHROUGH this starts the intro.
	/// </summary>
	void Start () {
		lvl = LevelScript.Instance;
		
		gameHandler = GameHandler.Instance;
		gameHandler.cam = this;
		
		if (state == State.TARGETS) {
			SetToTargets();
			if (startText != null) {
				startText = (GameObject)Instantiate(startText, textObj.transform.position, Quaternion.identity);
				startText.transform.parent = textObj.transform;
			}
		}
		
		SetState(state);
	}
	
	/// <summary>
	/// Hides the three Inventory layers that do not belong to this cam. For num = 1 the others are
	/// Inventory0, Inventory2 and Inventory3, so cam 1 still renders Inventory1 and every layer
	/// outside the mask.
	/// </summary>
	void SetCamInventoryCulling (int num) {
		int mask = 0;
		int[] others = new int[3];
		int otherCount = 0;
		
		for (int i = 0; i < 4; i++) {
			if (i == num) {
				continue;
			}
			
			others[otherCount] = LayerMask.NameToLayer("Inventory" + i);
			otherCount += 1;
		}
		
		mask = (1 << others[0]) | (1 << others[1]) | (1 << others[2]);
		cams[num].cam.cullingMask = ~mask;
	}
	
	/// <summary>
	/// Runs after all Update calls, so cams react to where targets moved this frame; danger
	/// slow-motion applies only in adventure outside a fight.
	/// </summary>
	void LateUpdate () {
		for (int i = 0; i < cams.Length; i++) {
			UpdateCam(i);
		}
		
		if (gameHandler.GetGameState() == GameState.ADVENTURE && gameHandler.levelProgress != GameHandler.LevelProgressState.FIGHT) {
			HandleDanger();
		}
	}
	
	/// <summary>
	/// The shake runs first so the goalOffset it sets is used by this frame's move. A null or
	/// buried target leaves its cam where it is.
	/// </summary>
	void UpdateCam (int num) {
		DoShake(num);
		
		if (cams[num].custom) {
			CustomMove(num);
		}
		else {
			switch (state) {
				case State.FLYTHROUGH:
					GameHandler.Instance.LockPlayers(true);
					// Players stay locked for the whole fly-through, and the cam drifts by
					// flyThrough.move units per second.
					cams[num].tf.position += flyThrough.move * Time.deltaTime;
					break;
				case State.TARGETS:
					if (targets.Length == 0) {
						return;
					}
					else if (targets.Length == 1 && !splitScreen) {
						if (targets[0] != null && !targets[0].GetComponent<DynamicObject>().GetIsBuried()) {
							SingleTargetMove(num, targets[0]);
						}
					}
					else if (splitScreen) {
						if (cams[num].target != null && !cams[num].target.GetComponent<DynamicObject>().GetIsBuried()) {
							SingleTargetMove(num, cams[num].target);
						}
					}
					else {
						// This branch is reached only without split screen, where cams has a
						// single entry, so the group move runs once per frame.
						MultipleTargetMove();
					}
					break;
			}
		}
	}
	
	/// <summary>
	/// Every shakeInterval seconds goalOffset.y flips between -shakeIntensity and +shakeIntensity,
	/// starting downward. The intensity shrinks by one unit per second, and the shake ends once it
	/// reaches zero or Time.time passes stopShakeTime. For example, LONGBIG starts at 2.3, so it
	/// runs out after about 2.3 seconds even though its stop time is 5 seconds away.
	/// </summary>
	void DoShake (int num) {
		//SHAKE MODE
		if (cams[num].shaking) {
			cams[num].shakeTimer += Time.deltaTime;
			
			if (cams[num].shakeTimer > cams[num].shakeInterval) {
				cams[num].shakeTimer = 0f;
				
				if (cams[num].goalOffset.y >= 0) {
					cams[num].goalOffset.y = -cams[num].shakeIntensity;
				}
				else
					cams[num].goalOffset.y = cams[num].shakeIntensity;
			}
			
			if (cams[num].shakeIntensity > 0) {
				cams[num].shakeIntensity -= Time.deltaTime;
			}
			else {
				cams[num].shakeIntensity = 0f;
				cams[num].goalOffset = Vector3.zero;
				cams[num].shaking = false;
			}
			
			if (Time.time > cams[num].stopShakeTime) {
				cams[num].shakeIntensity = 0f;
				cams[num].goalOffset = Vector3.zero;
				cams[num].shaking = false;
			}
		}
	}
	
	/// <summary>
	/// dangerMode is worked out again every frame: it is true if any target creature is stunned and
	/// moving faster than its lethalVelocity on x or y. Every entry in targetCreatures must be
	/// non-null.
	/// </summary>
	void HandleDanger () {
		dangerMode = false;
		
		foreach (CreatureScript target in targetCreatures) {
			if (target.ctrl.IsStunned()) {
				if (Mathf.Abs(target.motion.GetVelocity().x) > target.@dynamic.lethalVelocity || Mathf.Abs(target.motion.GetVelocity().y) > target.@dynamic.lethalVelocity) {
					dangerMode = true;
					continue;
				}
			}
		}
		
		if (dangerMode) {
			Time.timeScale = 0.25f;
		}
		else if (Time.timeScale != 0) {
			Time.timeScale = originalTimeScale;
		}
	}
	
	public void RestoreTimeScale () {
		Time.timeScale = originalTimeScale;
	}
	
	/// <summary>
	/// Started by SetState(FLYTHROUGH). After the wait, measured in scaled time, it snaps the cams
	/// to their targets, switches to TARGETS (which unlocks players and shows the status display),
	/// and replaces startText with its spawned instance.
	/// </summary>
	public IEnumerator EndIntro (float after) {
		yield return new WaitForSeconds(after);
		
		SetToTargets();
		SetState(State.TARGETS);
		
		if (startText != null) {
			startText = (GameObject)Instantiate(startText, textObj.transform.position, Quaternion.identity);
			startText.transform.parent = textObj.transform;
		}
	}
	
	/// <summary>
	/// Ignored while one shared camera frames several targets; SetCustomOverride sets the flag in
	/// every case.
	/// </summary>
	public void SetCustom (int num, bool set) {
		if (targets.Length > 1 && !splitScreen) {
			return;
		}
		
		cams[num].custom = set;
	}
	
	public void SetCustomOverride (int num, bool set) {
		cams[num].custom = set;
	}
	
	public void SetCustomSmooth (int num, Vector3 smooth) {
		cams[num].customSmooth = smooth;
	}
	
	public void ResetCustomSmooth (int num) {
		cams[num].customSmooth = smoothTime;
	}

	/// <summary>
	/// state is assigned last so the TARGETS case can still see the mode it is leaving. Only a
	/// switch from FLYTHROUGH unlocks players. FLYTHROUGH hides the status display, places every
	/// cam at startFrom, spawns the level texts and schedules EndIntro.
	/// </summary>
	public void SetState (State setState) {
		switch (setState) {
			case State.TARGETS:
				if (state == State.FLYTHROUGH) {
					GameHandler.Instance.LockPlayers(false);
					GetComponent<StatusScript>().Hide(false);
				}
				break;
				
			case State.FLYTHROUGH:
				GetComponent<StatusScript>().Hide(true);
				for (int i = 0; i < cams.Length; i++) {
					cams[i].tf.position = flyThrough.startFrom;
				}
				for (int i = 0; i < flyThrough.levelTexts.Length; i++) {
					flyThrough.levelTexts[i] = (GameObject)Instantiate(flyThrough.levelTexts[i], textObj.transform.position, Quaternion.identity);
					flyThrough.levelTexts[i].transform.parent = textObj.transform;
				}
				StartCoroutine(EndIntro(flyThrough.duration));
				break;
		}
		
		state = setState;
	}
	
	/// <summary>
	/// Snaps the cams without smoothing. Rotation becomes each cam's current downwardRot. With one
	/// target only cams[0] moves; in split screen every cam needs a target set. For the shared
	/// group, targets at (0,0,0) and (10,4,0) with distance (0,5,-20) give (5,7,-20).
	/// </summary>
	public void SetToTargets () {
		for (int i = 0; i < cams.Length; i++) {
			if (!dontModifyRot) { 
				cams[i].tf.rotation = Quaternion.Euler(new Vector3(cams[i].downwardRot,0,0));
			}
		}
		
		if (targets.Length == 1) {
			cams[0].tf.position = targets[0].position + cams[0].distance;
		}
		else if (targets.Length > 1) {
			if (splitScreen) {
				for (int i = 0; i < cams.Length; i++) {
					cams[i].tf.position = cams[i].target.position + cams[i].distance;
				}
			}
			else {
				Vector3 average = Vector3.zero;
				foreach (Transform target in targets) {
					average += target.position;
				}
				cams[0].tf.position = average / targets.Length + cams[0].distance;
			}
		}
	}
	
	public void SetDistanceTo (int num, Vector3 setDistance) {
		cams[num].distance = setDistance;
	}
	
	public void SetViewLimitTo (int num, float up, float down) {
		cams[num].viewLimitUp = up;
		cams[num].viewLimitDown = down;
	}
	
	/// <summary>
	/// Split screen restores the split distance with z of -17; otherwise it restores
	/// defaultDistance.
	/// </summary>
	public void ResetDistance (int num) {
		if (splitScreen) {
			cams[num].distance = defaultSplitScreenDistance;
		}
		else {
			cams[num].distance = defaultDistance;
		}
	}
	
	/// <summary>
	/// Restores the inspector values viewLimitUp and viewLimitDown.
	/// </summary>
	public void ResetViewLimit (int num) {
		cams[num].viewLimitUp = viewLimitUp;
		cams[num].viewLimitDown = viewLimitDown;
	}
	
	/// <summary>
	/// Only CustomMove reads goalPos as given; SingleTargetMove and MultipleTargetMove overwrite it
	/// every frame.
	/// </summary>
	public void SetGoal (int num, Vector3 setGoal) {
		cams[num].goalPos = setGoal;
	}
	
	/// <summary>
	/// Each axis is smoothed on its own toward goalPos plus the shake offset, using that cam's
	/// velocity; while shaking, all axes use shakeSmooth.
	/// </summary>
	void CustomMove (int num) {
		Vector3 currentPos = cams[num].tf.position;
		Vector3 goal = cams[num].goalPos + cams[num].goalOffset;
		Vector3 smooth = cams[num].customSmooth;
		if (cams[num].shaking) {
			smooth = Vector3.one * cams[num].shakeSmooth;
		}
		
		currentPos.x = Mathf.SmoothDamp(currentPos.x, goal.x, ref cams[num].velocity.x, smooth.x);
		currentPos.y = Mathf.SmoothDamp(currentPos.y, goal.y, ref cams[num].velocity.y, smooth.y);
		currentPos.z = Mathf.SmoothDamp(currentPos.z, goal.z, ref cams[num].velocity.z, smooth.z);
		
		cams[num].tf.position = new Vector3(currentPos.x, currentPos.y, currentPos.z);
	}
	
	/// <summary>
	/// Goal x and z follow the target plus distance. Goal y holds the camera's own height, or
	/// wasAtY while shaking so the shake swings around a fixed base, until the desired height gets
	/// too far off. Example: target y 10, distance.y 5, so goalY is 15; with the camera at 20 and
	/// viewLimitDown 3, the gap of -5 passes -3, so the goal becomes 18. With the camera at 16 the
	/// goal stays 16.
	/// </summary>
	void SingleTargetMove (int num, Transform target) {
		cams[num].goalPos = target.position + cams[num].distance;
		if (cams[num].shaking) {
			cams[num].goalPos.y = cams[num].wasAtY;
		}
		else {
			cams[num].goalPos.y = cams[num].tf.position.y;
		}
		float goalY = target.position.y + cams[num].distance.y;
		
		if (goalY - cams[num].tf.position.y < -cams[num].viewLimitDown) {
			cams[num].goalPos.y = goalY + cams[num].viewLimitDown;
		}
		
		if (goalY - cams[num].tf.position.y > cams[num].viewLimitUp) {
			cams[num].goalPos.y = goalY - cams[num].viewLimitUp;
		}
		
		Vector3 currentPos = cams[num].tf.position;
		float downwardRot = singleTargetDownwardRot;
		
		// Unlike MultipleTargetMove, the border clamp is applied to the goal before smoothing, so
		// the shake offset can still push past it.
		if (cams[num].goalPos.y < edgesStop.y) {
			cams[num].goalPos.y = edgesStop.y;
		}
		else if (cams[num].goalPos.y > lvl.sizeY - edgesStop.y) {
			cams[num].goalPos.y = lvl.sizeY - edgesStop.y;
		}
		
		if (cams[num].goalPos.x < edgesStop.x) {
			cams[num].goalPos.x = edgesStop.x;
		}
		else if (cams[num].goalPos.x > lvl.sizeX - edgesStop.x) {
			cams[num].goalPos.x = lvl.sizeX - edgesStop.x;
		}
		
		Vector3 goal = cams[num].goalPos + cams[num].goalOffset;
		Vector3 smooth = smoothTime;
		if (cams[num].shaking) {
			smooth = Vector3.one * cams[num].shakeSmooth;
		}
		
		currentPos.x = Mathf.SmoothDamp(currentPos.x, goal.x, ref cams[num].velocity.x, smooth.x);
		currentPos.y = Mathf.SmoothDamp(currentPos.y, goal.y, ref cams[num].velocity.y, smooth.y);
		currentPos.z = Mathf.SmoothDamp(currentPos.z, goal.z, ref cams[num].velocity.z, smooth.z);
		
		// Rotation eases toward singleTargetDownwardRot with a fixed 0.05 second smooth time.
		cams[num].downwardRot = Mathf.SmoothDamp(cams[num].downwardRot, downwardRot, ref cams[num].rotVelocity, 0.05f);
		
		cams[num].tf.position = currentPos;
		
		if (!dontModifyRot) {
			cams[num].tf.rotation = Quaternion.Euler(new Vector3(cams[num].downwardRot,0,0));
		}
	}
	
	/// <summary>
	/// An index out of range is ignored, and a shake already running is neither replaced nor
	/// extended. The presets set duration, starting intensity, flip interval and smoothing; both
	/// LONG types last 5 seconds.
	/// </summary>
	public void Shake (CameraShakes shake, int num) {
		if (num < 0 || num >= cams.Length) {
			return;
		}
		
		if (cams[num].shaking) {
			return;
		}
		
		cams[num].shaking = true;
		
		cams[num].wasAtY = cams[num].goalPos.y;
		
		if (shake == CameraShakes.SMALL) {
			cams[num].stopShakeTime = Time.time + 0.11f;
			cams[num].shakeIntensity = 0.6f;
			cams[num].shakeInterval = 0.04f;
			cams[num].shakeSmooth = 0.06f;
		}
		
		if (shake == CameraShakes.MEDIUM) {
			cams[num].stopShakeTime = Time.time + 0.22f;
			cams[num].shakeIntensity = 1.2f;
			cams[num].shakeInterval = 0.06f;
			cams[num].shakeSmooth = 0.08f;
		}
		
		if (shake == CameraShakes.BIG) {
			cams[num].stopShakeTime = Time.time + 0.45f;
			cams[num].shakeIntensity = 2.3f;
			cams[num].shakeInterval = 0.07f;
			cams[num].shakeSmooth = 0.09f;
		}
		
		if (shake == CameraShakes.LONGBIG) {
			cams[num].stopShakeTime = Time.time + 5f;
			cams[num].shakeIntensity = 2.3f;
			cams[num].shakeInterval = 0.07f;
			cams[num].shakeSmooth = 0.09f;
		}
		
		if (shake == CameraShakes.LONGMEDIUM) {
			cams[num].stopShakeTime = Time.time + 5f;
			cams[num].shakeIntensity = 1.2f;
			cams[num].shakeInterval = 0.06f;
			cams[num].shakeSmooth = 0.08f;
		}
	}
	
	public void ShakeAll (CameraShakes shake) {
		for (int i = 0; i < cams.Length; i++) {
			Shake(shake, i);
		}
	}
	
	/// <summary>
	/// In adventure only cams closer than 50 units to shakePos shake; in other game states every
	/// cam does.
	/// </summary>
	public void ShakeAllInRange (CameraShakes shake, Vector3 shakePos) {
		for (int i = 0; i < cams.Length; i++) {
			if (gameHandler.GetGameState() == GameState.ADVENTURE) {
				if ((cams[i].tf.position - shakePos).magnitude >= 50) {
					continue;
				}
			}
			Shake(shake, i);
		}
	}
	
	/// <summary>
	/// With one target or split screen, each cam's goal is set back to targets[i] plus distance,
	/// using the cam index as the target index, so targets needs at least as many entries as cams.
	/// </summary>
	public void StopAllShakes () {
		for (int i = 0; i < cams.Length; i++) {
			cams[i].goalOffset = Vector3.zero;
			cams[i].shaking = false;
			
			if (state == State.TARGETS) {
				if (targets.Length == 1 || splitScreen) {
					cams[i].goalPos = targets[i].position + cams[i].distance;
				}
			}
		}
	}
	
	/// <summary>
	/// Each of StopShake0 to StopShake3 waits `after` seconds, then clears that cam's shake offset
	/// and flag; in TARGETS, when its condition holds, it also sets goalPos back to the target plus
	/// distance.
	/// </summary>
	IEnumerator StopShake0 (float after) {
		yield return new WaitForSeconds(after);

		cams[0].goalOffset = Vector3.zero;
		if (state == State.TARGETS) {
			if (targets.Length == 1 || splitScreen) {
				cams[0].goalPos = targets[0].position + cams[0].distance;
			}
		}
		cams[0].shaking = false;
	}
	IEnumerator StopShake1 (float after) {
		yield return new WaitForSeconds(after);

		cams[1].goalOffset = Vector3.zero;
		if (state == State.TARGETS) {
			if (targets.Length == 1 || splitScreen) {
				cams[1].goalPos = cams[1].target.position + cams[1].distance;
			}
		}
		cams[1].shaking = false;
	}
	IEnumerator StopShake2 (float after) {
		yield return new WaitForSeconds(after);

		cams[2].goalOffset = Vector3.zero;
		if (state == State.TARGETS) {
			if (targets.Length == 2 || splitScreen) {
				cams[2].goalPos = cams[2].target.position + cams[2].distance;
			}
		}
		cams[2].shaking = false;
	}
	IEnumerator StopShake3 (float after) {
		yield return new WaitForSeconds(after);

		cams[3].goalOffset = Vector3.zero;
		if (state == State.TARGETS) {
			if (targets.Length == 1 || splitScreen) {
				cams[3].goalPos = cams[3].target.position + cams[3].distance;
			}
		}
		cams[3].shaking = false;
	}
	
	/// <summary>
	/// Aims cams[0] at the average of the targets that are present and not buried. largestDistance
	/// is the biggest distance between any two of them, found by comparing every pair. No such
	/// target leaves the camera where it is.
	/// </summary>
	void MultipleTargetMove () {
		Vector3 pos = Vector3.zero;
		float largestDistance = 0; //distance of two targets most far away from each other
		int count = 0; //amount of non buried targets
		
		//calculate pos and distance
		foreach (Transform target in targets) {
			if (target == null || target.GetComponent<DynamicObject>().GetIsBuried()) {
				continue;
			}
			
			count += 1;
			pos += target.position;
			
			foreach (Transform target2 in targets) {
				if (target2 == null || target2.GetComponent<DynamicObject>().GetIsBuried()) {
					continue;
				}
				
				// Skips comparing a target with itself; AddTarget keeps duplicates out of the
				// array.
				if (target2.Equals(target)) {
					continue;
				}
				
				float distance = (target.position - target2.position).magnitude;
				
				if (distance > largestDistance) {
					largestDistance = distance;
				}
			}
		}

		if (count == 0) {
			return;
		}
			
		//select pos
		cams[0].goalPos = pos / count;
		
		//adapt camera position if targets far away from each other
		float downwardRot;
		if (count == 1) {
			downwardRot = closestDownwardRot;
			cams[0].goalPos += defaultDistance;
		}
		else if (largestDistance < minDistanceBetweenTargetsForCameraAdaption) {
			cams[0].goalPos.y += maxDistanceY;
			downwardRot = closestDownwardRot;
			cams[0].goalPos.z += minDistanceZ;
		}
		else if (largestDistance < maxDistanceBetweenTargetsForCameraAdaption) {
			float t = (largestDistance - minDistanceBetweenTargetsForCameraAdaption) / (maxDistanceBetweenTargetsForCameraAdaption - minDistanceBetweenTargetsForCameraAdaption);
			downwardRot = closestDownwardRot - closestDownwardRot * t;
			cams[0].goalPos.y += maxDistanceY - (maxDistanceY - minDistanceY) * t;
			cams[0].goalPos.z += minDistanceZ + (maxDistanceZ - minDistanceZ) * t;
		}
		else {
			downwardRot = 0f;
			cams[0].goalPos.y += minDistanceY;
			cams[0].goalPos.z += maxDistanceZ;
		}
		
		Vector3 goal = cams[0].goalPos + cams[0].goalOffset;
		Vector3 currentPos = transform.position;
		Vector3 smooth = smoothTime;
		if (cams[0].shaking) {
			smooth = Vector3.one * cams[0].shakeSmooth;
		}
		
		currentPos.x = Mathf.SmoothDamp(currentPos.x, goal.x, ref cams[0].velocity.x, smooth.x);
		currentPos.y = Mathf.SmoothDamp(currentPos.y, goal.y, ref cams[0].velocity.y, smooth.y);
		currentPos.z = Mathf.SmoothDamp(currentPos.z, goal.z, ref cams[0].velocity.z, smooth.z);
		
		cams[0].downwardRot = Mathf.SmoothDamp(cams[0].downwardRot, downwardRot, ref cams[0].rotVelocity, smoothTime.y);
		
		//edges stop
		if (currentPos.y < edgesStop.y) {
			currentPos.y = edgesStop.y;
		}
		else if (currentPos.y > lvl.sizeY - edgesStop.y) {
			currentPos.y = lvl.sizeY - edgesStop.y;
		}
		
		if (currentPos.x < edgesStop.x) {
			currentPos.x = edgesStop.x;
		}
		else if (currentPos.x > lvl.sizeX - edgesStop.x) {
			currentPos.x = lvl.sizeX - edgesStop.x;
		}
		
		cams[0].tf.position = new Vector3(currentPos.x, currentPos.y, currentPos.z);
		
		if (!dontModifyRot) {
			tf.rotation = Quaternion.Euler(new Vector3(cams[0].downwardRot, 0,0));
		}
	}
	
	/// <summary>
	/// Repeats are ignored. In split screen, the index returned by AddToTransformArray becomes the
	/// cam that follows this target and the creature's camNum, so it must be below cams.Length;
	/// otherwise every creature reports cam 0. Only the first target makes the camera snap.
	/// </summary>
	public void AddTarget (Transform addTarget) {
		if (IsTarget(addTarget)) {
			return;
		}
		
		int camAffected = ArrayUtilities.AddToTransformArray(addTarget, ref targets);
		
		int newCreatureIndex = ArrayUtilities.AddToCreatureArray(addTarget.GetComponent<CreatureScript>(), ref targetCreatures);
		
		if (splitScreen) {
			cams[camAffected].target = addTarget;
			targetCreatures[newCreatureIndex].camNum = camAffected;
			print(camAffected);
		}
		else {
			targetCreatures[newCreatureIndex].camNum = 0;
		}
		
		if (targets.Length == 1 && state == State.TARGETS) {
			SetToTargets();
		}
	}
	
	/// <summary>
	/// Linear scan using Unity's == on the transform.
	/// </summary>
	public bool IsTarget (Transform thisOne) {
		foreach (Transform target in targets) {
			if (thisOne == target)
				return true;
		}
		
		return false;
	}
	
	public int GetAmountCams () {
		return cams.Length;
	}
	
	public Transform GetCamTf (int num) {
		return cams[num].tf;
	}
	
	void RemoveTarget (Transform removeTarget) {
		ArrayUtilities.RemoveFromTransformArray(removeTarget, ref targets);
		ArrayUtilities.RemoveFromCreatureArray(removeTarget.GetComponent<CreatureScript>(), ref targetCreatures);
	}
	
	public bool GetCustom(int num) {
		return cams[num].custom;
	}
	
	public State GetState () {
		return state;
	}
	
	public GameObject camPrefab;
	
	/// <summary>
	/// Split screen tints only the viewport of each endangered creature, found through its camNum;
	/// without split screen the whole screen is tinted at 70% opacity.
	/// </summary>
	void OnGUI () {
		GUI.depth = 2;
		
		if (dangerMode) {
			if (splitScreen) {
				for (int i = 0; i < targetCreatures.Length; i++) {
					if (targetCreatures[i].ctrl.IsStunned()) {
						if (Mathf.Abs(targetCreatures[i].motion.GetVelocity().x) > targetCreatures[i].@dynamic.lethalVelocity || Mathf.Abs(targetCreatures[i].motion.GetVelocity().y) > targetCreatures[i].@dynamic.lethalVelocity) {
							Rect rect = new Rect(cams[targetCreatures[i].camNum].cam.rect);
							rect.x *= Screen.width;
							// Camera.rect measures y from the bottom, while GUI measures it from
							// the top, so bottom-row viewports (y 0) move to 0.5 and top ones to
							// 0. Example: (0,0,1,0.5) becomes (0, 0.5H, W, 0.5H). This only holds
							// for half-height viewports.
							rect.y = rect.y == 0 ? rect.y = 0.5f : 0;
							rect.y *= Screen.height;
							rect.width *= Screen.width;
							rect.height *= Screen.height;
							
							GUI.color = new Color(1,1,1,0.7f);
							GUI.DrawTexture(rect, dangerTex);
						}
					}
				}
			}
			else {
				GUI.color = new Color(1,1,1,0.7f);
				GUI.DrawTexture(new Rect(0,0,Screen.width,Screen.height), dangerTex);
			}
		}
	}
	
	public Texture2D dangerTex;
}
