/*
 * Drives the interactive 3D device view: mouse drags on desktop, or deltas passed to DragMe on
 * mobile, set target view angles, and scroll or pinch sets a target zoom. Update eases the
 * rotationCenter pivot and the camera field of view toward those targets each frame. OnGUI draws a
 * row of buttons for view reset, fluid mode, tubing clamp and shake, and forwards their effects to
 * MenuLogic. A shake can also start from the phone's accelerometer. The display is dimmed after a
 * period without RegisterActivity, and mirrorStuff is hidden at steep pitch.
 */
using UnityEngine;
using UnityEngine.UI;

public class Display3D : MonoBehaviour {

	public MenuLogic menulogic;

	public Material[] lightMaterials;
	public MeshRenderer displayLightRenderer;

	public Transform rotationCenter;

	public float MinFovDefault = 10.0f;
	public float MaxFovDefault = 30.0f;

	public float MinFovMobile = 8.0f;
	public float MaxFovMobile = 24.0f;

	/// <summary>
	/// Zoom runs from 0 to 1, with 0 giving the maximum and 1 the minimum field of view. The reset
	/// button restores this value; on desktop, 0.95 gives Lerp(30, 10, 0.95) = 11 degrees.
	/// </summary>
	private float cameraOriginalDefaultZoom = 0.95f;
	/// <summary>
	/// Zoom used while dragging the view, and also the lowest zoom the scroll wheel can reach. On
	/// desktop, 0.15 gives 30 - 20 * 0.15 = 27 degrees.
	/// </summary>
	private float cameraRotateZoomDesktop = 0.15f;
	private float cameraRotateZoomMobile = 0.45f;
	
	private float cameraDefaultZoom;
	private float cameraZoom;
	private float targetCameraZoom;
	
	private Vector3 viewAngles;
	private Vector3 targetViewAngles;
	
	/// <summary>
	/// Seconds after RegisterActivity before the display is dimmed to displayBrightness[0].
	/// </summary>
	private float inactivityTime = 15.0f;
	private float inactivityTimer;
	
	public Color[] displayBrightness;

	public Texture2D viewIcon;
	public Texture2D viewIconActive;
	[HideInInspector]
	public bool isDraggingView = false;


	public GameObject mirrorStuff;

	public GUISkin guiskin;
	
	private float shakeDuration = 3.0f;
	private bool isShaking = false;
	private float shakeTime;
	private Vector3 rotationCenterOrigPosition;
	private float shakeTimer = 0.0f;

	/// <summary>
	/// Runs from 0 to 6 and picks the fluidModeGameObjects group that is active.
	/// </summary>
	private int fluidMode = 0;
	public GameObjectArray[] fluidModeGameObjects;


	// Use this for initialization
	void Start () {
		SetDisplayPower(false);
		isDraggingView = false;

		cameraDefaultZoom = cameraOriginalDefaultZoom;

		// Read from the scene pose so that smoothing starts where the pivot already is.
		viewAngles = rotationCenter.localEulerAngles;
		targetViewAngles = viewAngles;

		// Shake offsets are added to this position, and the pivot is reset to it when the shake
		// ends.
		rotationCenterOrigPosition = rotationCenter.position;

		cameraZoom = cameraDefaultZoom;
		targetCameraZoom = cameraZoom;

		// Seeded so that the first frame's acceleration change is measured from a real reading.
		oldAccel = Input.acceleration;

		UpdateFluidModeGameObjects();
	}

	public void SetDisplayPower(bool on) {
		// Index 1 is the lit material and index 0 the unlit one, so lightMaterials needs at least
		// two entries.
		displayLightRenderer.material = lightMaterials[on? 1 : 0];
	}

	public void RegisterActivity() {
		inactivityTimer = inactivityTime;
		// Sets the color on the shared lit material, which is what SetDisplayPower assigns to the
		// renderer.
		lightMaterials[1].SetColor("_MainColor", displayBrightness[1]);
	}

	/// <summary>
	/// Only the group whose index equals fluidMode is activated. If fluidMode is not below the
	/// array length, every group is deactivated.
	/// </summary>
	private void UpdateFluidModeGameObjects() {
		for (int i = 0; i < fluidModeGameObjects.Length; i++) {
			foreach (GameObject go in fluidModeGameObjects[i].gameObjects) {
				go.SetActive(i == fluidMode);
			}
		}
	}

	void OnGUI () {

		Vector3 mousePosition = Input.mousePosition;
		// Input.mousePosition has its origin at the bottom left, while GUI rects start at the top
		// left.
		mousePosition.y = Screen.height - mousePosition.y;

		if (menulogic.DesktopMode) {

			bool mouseOverView = false;
			
			// Buttons are 64 px squares set 80 px above the bottom edge, at center offsets -192,
			// -112, -32, 48 and 128. Update uses this same view icon rect to start a drag.
			if (isDraggingView || new Rect(Screen.width*0.5f - 192, Screen.height-80, 64, 64).Contains(mousePosition)) {
				mouseOverView = true;
			}
			
			GUI.DrawTexture(new Rect(Screen.width*0.5f - 192, Screen.height-80, 64, 64), mouseOverView ? viewIconActive : viewIcon);

		}

		if (GUI.Button(new Rect(Screen.width*0.5f - 112, Screen.height-80, 64, 64), string.Empty, guiskin.customStyles[3])) {
			targetViewAngles = Vector3.zero;
			cameraDefaultZoom = cameraOriginalDefaultZoom;
		}


		// Applies only to the fluid button and is reset just after it.
		GUI.enabled = menulogic.isRunning;
		GUI.color = menulogic.isRunning? Color.white : new Color(1.0f, 1.0f, 1.0f, 0.5f);

		if (menulogic.tubingClamped) {
			if (GUI.Button(new Rect(Screen.width*0.5f + -32, Screen.height-80, 64, 64), string.Empty, guiskin.customStyles[6])) {
				fluidMode = 0;
				UpdateFluidModeGameObjects();
				menulogic.SetTotalFluid(0.0f, 0.0f);
			}
		} else {
			if (GUI.Button(new Rect(Screen.width*0.5f + -32, Screen.height-80, 64, 64), string.Empty, guiskin.customStyles[fluidMode == 6? 6 : 5])) {
				// Each press advances the mode by one. For example, mode 3 sets fluid to (150, 50)
				// and mode 6 to (300, 50); the press after that wraps to 0 and sets (0, 0).
				fluidMode = (fluidMode + 1) % 7;
				UpdateFluidModeGameObjects();
				menulogic.SetTotalFluid(fluidMode * 50.0f, fluidMode == 0? 0.0f : 50.0f);
			}
		}

		GUI.enabled = true;
		GUI.color = Color.white;

		
		// The clamp button is disabled while MenuLogic's animationDelay is running.
		if (menulogic.animationDelay > 0) {
			GUI.enabled = false;
		}
		
		if (GUI.Button(new Rect(Screen.width*0.5f + 48, Screen.height-80, 64, 64), string.Empty, guiskin.customStyles[menulogic.tubingClamped? 15 : 14])) {
			
			menulogic.ClampUnclampTubing();
		}
		
		GUI.enabled = true;
		
		if (GUI.Button(new Rect(Screen.width*0.5f + 128, Screen.height-80, 64, 64), string.Empty, guiskin.customStyles[4])) {
			// Ignored while a shake is already running; the accelerometer in Update uses the same
			// start path.
			if (!isShaking) {
				isShaking = true;
				shakeTime = shakeDuration;
				menulogic.Shake(shakeTime);
			}
		}
	}


	/// <summary>
	/// Only stores the delta; Update applies it once while the mouse button is held.
	/// </summary>
	public void DragMe(Vector2 delta) {
		isDraggingView = true;
		// For example, a delta of (10, 4) is stored as (5, -2), which Update applies as +1.5
		// degrees of yaw and -0.6 degrees of pitch.
		mobileDragDelta = new Vector2(delta.x, -delta.y) * 0.5f;
	}

	/// <summary>
	/// The squared change in acceleration between frames, smoothed over time; it is compared with
	/// 0.275 to trigger a shake.
	/// </summary>
	private float shakingPower;
	private Vector3 oldAccel;

	private Vector2 mobileDragDelta;

	private float oldFingerDist;

	/// <summary>
	/// Cleared whenever fewer than two touches are down, so the first two-finger frame only records
	/// the distance.
	/// </summary>
	private bool hasOldFingerDist;

	// Update is called once per frame
	void Update () {

		if (!menulogic.DesktopMode) {



			shakingPower = Mathf.Lerp(shakingPower, (Input.acceleration - oldAccel).sqrMagnitude, Time.deltaTime * 8.0f);

			if (!isShaking && shakingPower > 0.275f) {
				isShaking = true;
				shakeTime = shakeDuration;
				menulogic.Shake(shakeTime);
			}

			oldAccel = Input.acceleration;


		}



		Vector3 mousePosition = Input.mousePosition;
		mousePosition.y = Screen.height - mousePosition.y;

		// Axis motion is scaled by 10 and Y is negated, so one axis unit becomes 3 degrees after
		// the 0.3 factor below.
		Vector3 mouseDelta = (Vector3.right * Input.GetAxis("Mouse X") + -Vector3.up * Input.GetAxis("Mouse Y")) * 10;



		if (menulogic.DesktopMode) {

			if (Input.GetMouseButtonDown(0)) {
				if (new Rect(Screen.width*0.5f - 192, Screen.height-80, 64, 64).Contains(mousePosition)) {
					isDraggingView = true;
					// The cursor is locked and hidden so that the axes keep reporting motion
					// during the drag.
					Cursor.lockState = CursorLockMode.Locked;
					Cursor.visible = false;
				}
			}

		} else {
			if (Input.touchCount >= 2) {
				// A second finger ends rotation so that a pinch only zooms.
				isDraggingView = false;
			}
		}


		if (Input.GetMouseButton(0)) {
			
			if (isDraggingView) {
				if (menulogic.DesktopMode) {
					// Pitch is clamped to between -145 and 15 degrees, yaw is left unbounded, and
					// roll is forced to 0.
					targetViewAngles = new Vector3(Mathf.Clamp(targetViewAngles.x + mouseDelta.y * 0.3f, -145, 15), targetViewAngles.y + mouseDelta.x * 0.3f, 0.0f);
				} else {
					targetViewAngles = new Vector3(Mathf.Clamp(targetViewAngles.x + mobileDragDelta.y * 0.3f, -145, 15), targetViewAngles.y + mobileDragDelta.x * 0.3f, 0.0f);
					// A drag event comes only when the finger moves, so each delta is applied once.
					mobileDragDelta = Vector2.zero;
				}
			}


		} else {

			// Releasing the button always ends a drag, and on desktop it frees the cursor.
			isDraggingView = false;
			if (menulogic.DesktopMode) {
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
			}
		}
		
		viewAngles = Vector3.Lerp(viewAngles, targetViewAngles, Time.deltaTime * 12.0f);
		// The pivot is rewritten here every frame, so the shake rotation added below never builds
		// up.
		rotationCenter.localEulerAngles = viewAngles;
		
		// Every sine frequency below is a whole number, so wrapping at 120π keeps the waves
		// continuous while the argument stays small.
		shakeTimer = Mathf.Repeat(shakeTimer + Time.deltaTime, 120.0f * Mathf.PI);
		
		if (isShaking) {

			shakeTime -= Time.deltaTime;
			if (shakeTime > 0.0f) {

				if (menulogic.DesktopMode) {
					// The envelope rises over the first 0.4 s (2.5 per second) and falls over the
					// last 0.67 s (1.5 per second) of the 3 s shake. The mobile branch peaks at
					// 0.3 instead of 1.
					float shakePower = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Min(Mathf.Clamp01(shakeTime * 1.5f), Mathf.Clamp01((shakeDuration - shakeTime) * 2.5f)));

					rotationCenter.position = rotationCenterOrigPosition + (Mathf.Sin(shakeTimer * 17.0f) * Mathf.Sin(shakeTimer * 5.0f) * Vector3.up * 0.2f + Mathf.Sin(shakeTimer * 8.0f) * Vector3.right * 0.15f) * shakePower;
					rotationCenter.localEulerAngles += (new Vector3(2.0f, 1.3f, 1.5f) * Mathf.Sin(shakeTimer * 13.0f) + new Vector3(-1.0f, -2.3f, -1.7f) * Mathf.Sin(shakeTimer * 7.0f)) * shakePower;

				} else {

					float shakePower = Mathf.SmoothStep(0.0f, 0.3f, Mathf.Min(Mathf.Clamp01(shakeTime * 1.5f), Mathf.Clamp01((shakeDuration - shakeTime) * 2.5f)));

					rotationCenter.position = rotationCenterOrigPosition + (Mathf.Sin(shakeTimer * 17.0f) * Mathf.Sin(shakeTimer * 5.0f) * Vector3.up * 0.2f + Mathf.Sin(shakeTimer * 8.0f) * Vector3.right * 0.15f) * shakePower;
					rotationCenter.localEulerAngles += (new Vector3(2.0f, 1.3f, 1.5f) * Mathf.Sin(shakeTimer * 13.0f) + new Vector3(-1.0f, -2.3f, -1.7f) * Mathf.Sin(shakeTimer * 7.0f)) * shakePower;

				}
			} else {
				rotationCenter.position = rotationCenterOrigPosition;
				isShaking = false;
			}
		}




		if (menulogic.DesktopMode) {
			// Each scroll axis unit moves the zoom by 0.1, kept between the drag zoom and 1.
			cameraDefaultZoom = Mathf.Clamp(cameraDefaultZoom + Input.GetAxis("Mouse ScrollWheel") * 0.1f, cameraRotateZoomDesktop, 1.0f);
		} else {

			if (Input.touchCount >= 2) {
				float fingerDist = (Input.touches[0].position - Input.touches[1].position).magnitude;

				if (hasOldFingerDist) {
					// For example, fingers spreading 20 px apart add 0.5 to the zoom.
					cameraDefaultZoom = Mathf.Clamp(cameraDefaultZoom + (fingerDist - oldFingerDist) * 0.025f, cameraRotateZoomMobile, 1.0f);
				}

				oldFingerDist = fingerDist;
				hasOldFingerDist = true;
			} else {
				hasOldFingerDist = false;
			}

		}
	



		// While dragging, the view widens to the drag zoom and returns to the user's zoom on
		// release.
		if (isDraggingView) {
			if (menulogic.DesktopMode) {
				targetCameraZoom = cameraRotateZoomDesktop;
			} else {
				targetCameraZoom = cameraRotateZoomMobile;
			}
		} else {
			targetCameraZoom = cameraDefaultZoom;
		}
		
		cameraZoom = Mathf.Lerp(cameraZoom, targetCameraZoom, Time.deltaTime * 2.0f);
		
		cameraZoom = Mathf.Clamp01(cameraZoom);
		
		if (menulogic.DesktopMode) {
			Camera.main.fieldOfView = Mathf.Lerp(MaxFovDefault, MinFovDefault, cameraZoom);
		} else {
			Camera.main.fieldOfView = Mathf.Lerp(MaxFovMobile, MinFovMobile, cameraZoom);
		}
		

		// Pitch below -75 degrees hides mirrorStuff.
		if (viewAngles.x < -75) {
			mirrorStuff.SetActive(false);
		} else {
			mirrorStuff.SetActive(true);
		}


		// Dims only once, on the frame the timer crosses zero; it stays at or below zero until
		// RegisterActivity restarts it.
		if (inactivityTimer > 0.0f) {
			inactivityTimer -= Time.deltaTime;

			if (inactivityTimer <= 0.0f) {
				lightMaterials[1].SetColor("_MainColor", displayBrightness[0]);
			}
		}


	}
}
