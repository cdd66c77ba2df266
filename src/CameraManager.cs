/*
 * Drives the main camera each frame as a singleton component added to the object tagged
 * MainCamera. Update first fades a dimming overlay, then moves the camera toward a manual or
 * animation-mapped target when one is set. Unless frozen, it then eases a look offset and places
 * either the backup camera or the main camera behind BuzzManager's position through
 * SetAutomaticCamera. SetManualCamera puts the GUI camera and touch input into cutscene mode, and
 * UpdateManualCamera restores in-game mode once the camera has arrived back at the backup.
 * DimmWorld slows Time.timeScale and narrows the culling mask through a counted save and restore
 * pair.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour {
	/// <summary>
	/// Created lazily by GetInstance and cleared by DropInstance.
	/// </summary>
	private static CameraManager m_Singleton = null;
	private static GameObject m_GameObject = null;
    private GameObject [] m_FocusLight;
    private Quaternion m_LastRealCameraRotation;
	private float m_LastRealTargettingLookOffset;
	private float m_InitTime;
	private float m_FovTimeMultiplier;
	private float m_UP;
	private float m_FORWARD;
	private float m_RIGHT;
	private Vector3 m_ZeroAngleOffset;

	private bool m_Frozen;

    // Manual camera values
    private Camera m_NextManualCamera;
    private Camera m_ManualCamera;
    private Camera m_ManualCameraBackup;
    private GameObject m_ManualCameraBackupObject;
    private Vector3 m_ActualManualCameraPos;
    private Quaternion m_ActualManualCameraRot;
    private Transform m_AnimationMappedPosition;
    private Transform m_AnimationMappedLookAt;
    private Transform m_AnimationSecondCam;

	// Dimm world values
	private Transform m_DimmWorldTransform;
	private float m_DimmWorldTimeStamp;
	private bool m_DimmWorldState;
	private Vector4 m_DimmWorldValue;

	// Manual camera timestamp
	private float m_ManualCameraTimestamp;
	private float m_InterpolationTime;

	private Vector3 m_TargettingLookActualOffset;
	private Vector3 m_TargettingLookRealOffset;
	
	private bool m_DontGetIngameAfterManualCameraEnd;
    private CameraManager()	//Dummy to claim privacy
	{
	}

	int m_CameraCullingMask;
	/// <summary>
	/// Nesting depth of SaveCullingMask calls. Only the outermost save records the mask. For
	/// example, Save, Save, Load restores that recorded mask and leaves the depth at 1.
	/// </summary>
	int m_CullingMaskStack = 0;
	float m_TimeScaleBak;
	
	public static bool HasInstance()
	{
		return (m_Singleton != null);
	}

	/// <summary>
	/// If no object carries the MainCamera tag, the lookup returns null and AddComponent throws.
	/// The found object is also renamed.
	/// </summary>
	public static CameraManager GetInstance()
	{
		if (m_Singleton == null) {
			m_GameObject = GameObject.FindGameObjectWithTag("MainCamera");
			m_Singleton = m_GameObject.AddComponent<CameraManager>();
			m_GameObject.name = "#CameraManager";
		}

		return m_Singleton;
	}

	public void DropInstance()
	{
		// This destroys the whole host object, including the camera on it, not just this
		// component.
		Destroy(m_Singleton.gameObject);
		m_Singleton = null;
	}

	public void DeInit()
	{
		Destroy(gameObject);
		Destroy(this);
	}

	public void SaveCullingMask(){
		if (m_CullingMaskStack != 0){
			m_CullingMaskStack ++;
			return;
		}
		m_CullingMaskStack ++;
		m_CameraCullingMask = camera.cullingMask;                                                                                                                 
	}
	
	public void LoadCullingMask(){
		if (m_CullingMaskStack == 0){
			return;
		}
		m_CullingMaskStack --;
		
		// Every Load writes the one recorded mask back, even while outer saves are still open.
		camera.cullingMask = m_CameraCullingMask;                                                                                                                 
	}

	public void DimmWorld(bool state){
		// Returning on an unchanged state keeps a second true call from overwriting m_TimeScaleBak
		// with the already slowed 0.05.
		if (m_DimmWorldState == state)
			return;

		if (m_DimmWorldTransform == null)
			m_DimmWorldTransform = transform.Find("gui_fadescreen_streaks");

		if (state){
			m_TimeScaleBak = Time.timeScale;
			Time.timeScale = 0.05f ;
			// 0.05 / 0.05 gives speed 1, so the overlay animates at normal rate while the world
			// runs at 5%. On restore to a timeScale of 1 the same formula gives 0.05.
			m_DimmWorldTransform.animation["Take 001"].speed = 0.05f/ Time.timeScale;
			LoadingScreenManager.GetInstance().NewTimeScale();
		    SaveCullingMask();
			// While dimmed, this camera renders only the DimmScreen layer.
			camera.cullingMask = 1 << LayerMask.NameToLayer("DimmScreen");
		}else{
			Time.timeScale = m_TimeScaleBak;
			m_DimmWorldTransform.animation["Take 001"].speed = 0.05f/ Time.timeScale;
			LoadCullingMask();
		}

		m_DimmWorldState = state;
		// The current tint is the starting alpha for the fade in DimmWorldUpdate.
		m_DimmWorldValue = m_DimmWorldTransform.GetChild(0).renderer.material.GetColor("_TintColor");
		
		if (state){
			// Hiding is left to DimmWorldUpdate, once the fade-out reaches zero.
			InfoManager.GetInstance().SetVisibility(m_DimmWorldTransform, true);
		}
	}

	public void NewTimeScale(){
		// Uses 0.25 where DimmWorld uses 0.05, giving speed 5 at a timeScale of 0.05. It needs
		// m_DimmWorldTransform to have been found by an earlier DimmWorld call.
		m_DimmWorldTransform.animation["Take 001"].speed = 0.25f/ Time.timeScale;
	}

	// Update the white flash that serves as environment for KO actions
	void DimmWorldUpdate(){
        
		if (m_DimmWorldState){
			// Keeps the overlay 0.5 units in front of the camera, turned 180 degrees about up so
			// that it faces the camera.
			m_DimmWorldTransform.position = Camera.main.transform.position + Camera.main.transform.forward * 0.5f;
			m_DimmWorldTransform.rotation = Camera.main.transform.rotation * Quaternion.AngleAxis(180.0f, Vector3.up);
			if(m_DimmWorldValue.w < 0.25f){
				// Time.deltaTime is scaled, so at timeScale 0.05 a fade from 0 to 0.25 at 0.4 per
				// second takes 0.625 game seconds, about 12.5 real seconds. The last step can
				// overshoot 0.25.
				m_DimmWorldValue.w += Time.deltaTime * 0.4f;

				InfoManager.GetInstance().SetTintColor(m_DimmWorldTransform, m_DimmWorldValue);
			}
		}else if(!m_DimmWorldState && m_DimmWorldValue.w > 0.0f){
			// The fade-out runs at 2 per second, so an alpha of 0.25 clears in 0.125 game seconds.
			m_DimmWorldValue.w -= Time.deltaTime * 2.0f;
			
			if(m_DimmWorldValue.w <= 0.0f){
				InfoManager.GetInstance().SetVisibility(m_DimmWorldTransform, false);
			}else{
				InfoManager.GetInstance().SetTintColor(m_DimmWorldTransform, m_DimmWorldValue);
			}
		}

	}


	//Manual camera

	public void ResetTargetttingLookOffset()
	{
		// Rebuilds the offset from the eased y recorded in Update and drops any x.
		m_TargettingLookActualOffset = Vector3.up * m_LastRealTargettingLookOffset;
	}

    // For passing in the transform that the camera will be locked on - used for the intro sequence
    public void SetManualCamera (Transform position, Transform lookatPoint, Transform newCamTransform = null)
    {
        // A non-null position enters cutscene mode, and null returns the GUI and touch input to
        // in-game mode. Update calls UpdateManualCamera while m_ManualCamera or
        // m_AnimationMappedPosition is set.
        if (position != null)
        {
            ActionGUIManager.GetInstance().GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene");
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);
            ActionGUIManager.GetInstance().ActivateGui(false);
        }
        else
        {
            ActionGUIManager.GetInstance().GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene");
            TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
            ActionGUIManager.GetInstance().ActivateGui(true);
        }

        if (newCamTransform != null)
        {
            // A camera is added only when the transform lacks one. Its depth-only clear draws over
            // the main camera, which is switched to clear with the skybox.
            if (newCamTransform.camera == null)
            {
                Camera.main.clearFlags = CameraClearFlags.Skybox;
                newCamTransform.gameObject.AddComponent<Camera>();
                newCamTransform.camera.clearFlags = CameraClearFlags.Depth;
                // Toggle GUI camera
                ActionGUIManager.GetInstance().camera.enabled = false;
                ActionGUIManager.GetInstance().camera.enabled = true;
                // Turn on new camera
                newCamTransform.camera.enabled = true;
            }
        }

        m_AnimationMappedPosition = position;
        m_AnimationMappedLookAt = lookatPoint;
        // A non-null look-at point makes UpdateManualCamera follow these transforms. With a second
        // camera, that camera is moved and the main camera is left alone.
        m_AnimationSecondCam = newCamTransform;
    }

    //Activates the camera for manual control. if null is massed the backup camera will get activated
    //The GUI will get deactivated
	public void SetManualCamera(Camera camera, float interpolationTime = 0.0f)
	{
        // Clearing the animation mapping sends UpdateManualCamera down its interpolation path.
        m_AnimationMappedLookAt = null;
        m_AnimationMappedPosition = null;
        m_AnimationSecondCam = null;
        // With no manual camera active, the interpolation starts from the backup camera. The
        // backup's game object is made only once, and its settings are copied from the main camera
        // here.
        if (m_ManualCamera == null)
        {
            if (m_ManualCameraBackup == null)
            {
                if(m_ManualCameraBackupObject == null)
                {
                    GameObject backupGO = new GameObject();
                    // The backup is parented beside this object and kept by reference, which finds
                    // it again after a release also when this object is a scene root.
                    m_ManualCameraBackupObject = backupGO;
                    backupGO.transform.parent = transform.parent;
                    backupGO.name = "_backupCam";
                    backupGO.AddComponent<Camera>();
                    backupGO.camera.enabled = false;
                    backupGO.active = false;
                    this.camera.enabled = false;
                    this.camera.enabled = true;
                    ActionGUIManager.GetInstance().camera.enabled = false;
                    ActionGUIManager.GetInstance().camera.enabled = true;
                }

                m_ManualCameraBackup = m_ManualCameraBackupObject.camera;
                m_ManualCameraBackup.CopyFrom(Camera.main);
            }
            m_ManualCamera = m_ManualCameraBackup;
        }
        // Null means interpolating back to the backup. Reaching it later releases control in
        // UpdateManualCamera.
        if (camera == null)
        {
            m_NextManualCamera = m_ManualCameraBackup;
        }
        else
		{
            m_NextManualCamera = camera;
        }

		m_ManualCameraTimestamp = Time.time;
		m_InterpolationTime = interpolationTime;
		// Zero snaps at once. Otherwise the start camera copies this camera through CopyFrom,
		// which also matches its transform, so the move begins at the main camera's current pose.
		// With zero the start and target become the same, so the division in UpdateManualCamera is
		// never reached.
		if (interpolationTime == 0.0f)
                          {
			m_ManualCamera = m_NextManualCamera;
			m_ActualManualCameraPos = m_ManualCamera.transform.position;
			m_ActualManualCameraRot = m_ManualCamera.transform.rotation;
			Camera.main.transform.position = m_ActualManualCameraPos;
			Camera.main.transform.rotation = m_ActualManualCameraRot;
		}else{
			m_ManualCamera.CopyFrom(this.camera);
		}
	    ActionGUIManager.GetInstance().GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("GUI_CutScene");
	    TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.CUTSCENE);
	    ActionGUIManager.GetInstance().ActivateGui(false);

    }

	public void SetActualFov(float relativeValue = 0.0f, float timeMultiplier = 1.0f)
	{
	}
	
	/// <summary>
	///  Prevents a bug where the new manual camera tracking was not deleted after a not inmediate camera controll switch. This bug could be as a user experience
	/// </summary> 
	public void DontGetInGameAfterManualCameraEnd(bool val = true)
	{
		// Used up by the next release in UpdateManualCamera, which skips the return to in-game
		// mode and resets this flag to false.
		m_DontGetIngameAfterManualCameraEnd = val;
	}

                                                                                   
	/// <summary>
	/// Returns false only when a second camera is being animated.
	/// </summary>
	private bool	UpdateManualCamera()
	{		
        if (m_AnimationMappedLookAt != null)
        {
            if (m_AnimationSecondCam != null)
            {
                // Animated shots use a fixed 30 degree field of view.
                m_AnimationSecondCam.camera.fov = 30.0f;
                m_AnimationSecondCam.camera.transform.position = m_AnimationMappedPosition.position;
                m_AnimationSecondCam.camera.transform.LookAt(m_AnimationMappedLookAt.position);
                return (false);
            }
            else
            {
                Camera.main.fov = 30.0f;
                Camera.main.transform.position = m_AnimationMappedPosition.position;
                Camera.main.transform.LookAt(m_AnimationMappedLookAt.position);
            }
            return (true);
        }

		if(m_NextManualCamera.transform.position != m_ManualCamera.transform.position)
		{
			Vector3 diffPos = m_NextManualCamera.transform.position - m_ManualCamera.transform.position;
			// The fraction of time elapsed, clamped to 1. For example, with 2 s and 0.5 s elapsed
			// the target point is 0.25 of the way from m_ManualCamera to m_NextManualCamera.
			float multiplier = Mathf.Min(1.0f, (Time.time - m_ManualCameraTimestamp) / m_InterpolationTime);
						
			if (multiplier == 1.0f)
			{
				m_ActualManualCameraPos = m_NextManualCamera.transform.position;
				m_ActualManualCameraRot = m_NextManualCamera.transform.rotation;
				// Once the target is reached the two cameras are the same, so the next frame goes
				// to the release check instead.
				m_ManualCamera = m_NextManualCamera;
			}else{
				m_ActualManualCameraPos = diffPos.normalized * diffPos.magnitude * multiplier + m_ManualCamera.transform.position;
				m_ActualManualCameraRot = Quaternion.Slerp(m_ManualCamera.transform.rotation, m_NextManualCamera.transform.rotation, multiplier);
			}
		}
        // Release camera control (if manual camera is the same as backup camera - this is the default null state)
        else if (m_ManualCamera == m_ManualCameraBackup)
        {
            // Arriving at the backup releases manual control. From then on, Update skips this
            // method.
            m_ManualCamera = null;

			// Avoid a bug where the new manual camera tracking was not deleted after a not inmediate camera control switch. This bug could be as a user experience
			if (!m_DontGetIngameAfterManualCameraEnd)
            {
			ActionGUIManager.GetInstance().GetComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("GUI") | 1 << LayerMask.NameToLayer("GUI_CutScene");
			TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
			ActionGUIManager.GetInstance().ActivateGui(true);
            // With the backup cleared, SetAutomaticCamera in Update drives Camera.main directly.
            // The next SetManualCamera copies a fresh backup from the main camera.
            m_ManualCameraBackup = null;
		}else{
				m_DontGetIngameAfterManualCameraEnd = false;
			}
		}

		if(Camera.main.transform.position != m_ActualManualCameraPos)
		{
			// The step is 10% of the gap times deltaTime, and the camera snaps once the step falls
			// below 0.1. For example, a 10 unit gap at deltaTime 0.02 gives a step of 0.02, so it
			// snaps. The gap has to exceed 50 units before it eases.
			Vector3 newPos = (m_ActualManualCameraPos - Camera.main.transform.position) * 0.1f * Time.deltaTime;
			if(newPos.magnitude < 0.10f)
			{
				Camera.main.transform.position = m_ActualManualCameraPos;
			}else{
				Debug.Log("Dot of cam pos is " + Vector3.Dot(Camera.main.transform.position, Camera.main.transform.position + newPos));
				Camera.main.transform.position += newPos;
			}
		}
		// Rotation is set at once, without easing.
		Camera.main.transform.rotation = m_ActualManualCameraRot;

		return (true);
	}

	public void SetTargetttingLookOffset(Vector3 offset)
	{

		m_TargettingLookActualOffset = offset;
	}

	public void UpdateTargettingLookOffset(Vector2 position)
	{
		// At position.x = 0 this gives -20, at half the width -10, and at the full width 0. y runs
		// from 0 at the bottom to 1.3 at the top.
		m_TargettingLookActualOffset.x = (position.x / InfoManager.GetInstance().GetScreenWidth() - 1.0f) * 20.0f;
		m_TargettingLookActualOffset.y = (position.y / InfoManager.GetInstance().GetScreenHeight()) * 1.3f;
	}

	//Disables the update mehtod
	public void Freeze(bool state = true)
	{
		// Freezing skips only the look-offset easing and the automatic placement. Dimming and the
		// manual camera keep updating.
		m_Frozen = state;
	}

	void	Update()
	{

		// Update the dimm world 
		DimmWorldUpdate();

        // Update the manual camera
		if (m_ManualCamera != null || m_AnimationMappedPosition != null)
		{
			UpdateManualCamera();
		}

		if (m_Frozen)
			return;

		if (m_TargettingLookActualOffset != m_TargettingLookRealOffset)
		{
			// Eases 4 units a second toward the target, snapping to it once a step would pass it.
			Vector3 diffBetweenVectors = (m_TargettingLookActualOffset - m_TargettingLookRealOffset).normalized * Time.deltaTime * 4.0f;
			if(Vector3.Dot(m_TargettingLookRealOffset - m_TargettingLookActualOffset, (m_TargettingLookRealOffset + diffBetweenVectors) - m_TargettingLookActualOffset) < 0.0f)
			{
				m_TargettingLookRealOffset = m_TargettingLookActualOffset;
			}else{
				m_TargettingLookRealOffset  += diffBetweenVectors;
			}
		}
		
		// The y recorded here is the value that ResetTargetttingLookOffset restores.
		m_LastRealTargettingLookOffset = m_TargettingLookRealOffset.y;
		m_LastRealCameraRotation = Camera.main.transform.rotation;
        // While a backup exists, the backup is placed here, which keeps the target of a return
        // interpolation behind BuzzManager. Otherwise the main camera is placed directly.
        SetAutomaticCamera(m_ManualCameraBackup);

	}

    // Set the main camera to the default start camera - this is usually used after a Manual Camera becomes null
    public void SetAutomaticCamera(Camera target = null)
    {
        // Get the slingshot rotation
        Quaternion slingRotation = SlingManager.GetInstance().GetSlingRotation();
        // It's Z that's wonky and casues a spin issue
        Vector3 slingEuler = slingRotation.eulerAngles;
        slingEuler.z = 0.0f;
        slingRotation.eulerAngles = slingEuler;
        // Set the camera rotatin to the sling rotation
        if (target != null)
        {
            target.transform.rotation = slingRotation;
        }
        else
        {
            Camera.main.transform.rotation = slingRotation;
        }

        // Set the target to the buzz' rotation
        BuzzManager.GetInstance().SetShootingTargetRotation(SlingManager.GetInstance().GetBuzzRotation() * Quaternion.AngleAxis(180.0f, Vector3.up));

        if (target != null)
        {
            // The offset is 0.8 units back along the main camera's forward and 0.41 units up, even
            // when a different target is moved.
            target.transform.position = BuzzManager.GetInstance().transform.position - (Camera.main.transform.forward * 0.8f) + Vector3.up * 0.41f;
            target.fov = 56.0f;
        }
        else
        {
            Camera.main.transform.position = BuzzManager.GetInstance().transform.position - (Camera.main.transform.forward * 0.8f) + Vector3.up * 0.41f;
            Camera.main.fov = 56.0f;
        }
    }

    public Quaternion GetRealRotation()
	{
		// Captured in Update before SetAutomaticCamera runs, so it reflects that frame's manual
		// camera result.
		return (m_LastRealCameraRotation);
	}

    // Collision detection raycast from the centre of the screen
    public Vector3 GetLookAtPoint()
    {
        RaycastHit hit = new RaycastHit();

        // The ray goes through the point at half the screen width and 30% of the height from the
        // bottom. A miss returns Vector3.zero.
        Ray ray = Camera.main.ScreenPointToRay(new Vector2(InfoManager.GetInstance().GetScreenWidth() * 0.5f, InfoManager.GetInstance().GetScreenHeight() * 0.30f));   

        if (!Physics.Raycast(ray, out hit))
        {
            return Vector3.zero;
        }
        
        return hit.point;
    }
}
