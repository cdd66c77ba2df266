/*
 * Runs a loading overlay that persists across scenes: it fades the screen, loads a scene
 * asynchronously, then fades back out. GetInstance lazily instantiates the overlay prefab.
 * LoadLevel resolves the target scene and moves the state from LP_Init to LP_FadeIn. Update then
 * advances m_LoadingProgress one phase at a time, gated on elapsed time, an animation stopping, or
 * the async load finishing. At the end DropInstance destroys the overlay and clears the singleton,
 * so the next GetInstance builds a new one.
 */
using UnityEngine;

public class LoadingScreenManager : MonoBehaviour
{
	public const string SceneMainMenu = "LevelSelection Lite";
	#region Loading Progress	
	/// <summary>
	/// Phases in the order Update passes through them; LP_Init is the default value, so a freshly
	/// instantiated overlay accepts LoadLevel.
	/// </summary>
	public enum LoadingProgress {LP_Init, LP_FadeIn, LP_FadeFinished, LP_AnimationInStarted, LP_LoadingStarted, LP_LoadingFinished, LP_AnimaitonOutStarted, LP_FadeOut, LP_Finished};
	public int		m_LevelNumber	{get; private set;}
	public LoadingProgress	m_LoadingProgress {get; private set; }
	#endregion Loading Progress
	
	static private LoadingScreenManager	m_Singleton = null;
	private AsyncOperation				m_LoadingOperation = null;
	/// <summary>
	/// Start of the current phase in game time; it is reset at each phase change, so each phase
	/// measures its own elapsed time.
	/// </summary>
	private float						m_InitTime = 0;	// time in seconds
	static private string				m_LevelName = null;
	private bool						m_Initialized = false;
	
	private Transform					m_FadeStar = null;
	private Transform					m_AnimationTransform = null;
	
	private GameObject					m_OrthoCam = null;
	
	public static bool HasInstance ()	{ return m_Singleton != null; }
	/// <summary>
	/// Creates the overlay on first call and returns the same component until DropInstance clears
	/// the reference.
	/// </summary>
	public static LoadingScreenManager GetInstance ()
	{
		if (m_Singleton == null)
		{
			GameObject Instance = GameObject.Instantiate(Resources.Load("Prefabs/Game_Logic/_LoadingScreen", typeof(GameObject))) as GameObject;
			
			//this works around a Unity3.5 bug
			//since this objet appears for the first time as a secondary camera gets activated- this gets applied to all objects without renderers
			//which means lights disappear
			//should happen a second or two later
			Instance.transform.Find("Buzz").Find("Buzznew").renderer.enabled = false;
			
			m_Singleton = Instance.GetComponent<LoadingScreenManager>();
			
			InfoManager.GetInstance().SetVisibility(Instance.transform.Find("animEnvelope").Find("gui_loading"), false);
			
			DontDestroyOnLoad(Instance);
		}
		return m_Singleton;
	}
	
	/*
	 * initializes instance based on a camera
	 * */
	public void Init (Camera camera_)
	{
		// Repeated calls do nothing for the lifetime of this instance.
		if (m_Initialized) return;
		
		OrthoCamChanged(camera_.gameObject);
		
		m_AnimationTransform = transform.Find("animEnvelope").Find("gui_loading");
		InfoManager.GetInstance().SetVisibility(m_AnimationTransform, false);
		
		TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LOADING);
		
		m_Initialized = true;
		// LoadLevel only proceeds from this state.
		m_LoadingProgress = LoadingProgress.LP_Init;
		
		m_FadeStar = transform.Find ("gui_fadestar");
		
		SfxManager.GetInstance().StopAllSfxInHandlingList();
	}
	
	/*
	 * this function must be called by any camera switch
	 * this function moves the instance into the fixed position of the new camera again
	 * */
	public void OrthoCamChanged (GameObject newCamObject)
	{
		// Parenting to the camera makes the overlay follow it; Update keeps re-applying the
		// 20-unit offset afterwards.
		transform.parent = newCamObject.transform;
		
		m_OrthoCam = newCamObject;
		
		transform.localPosition = Vector3.back * 20;
		
		// Screen point 15 pixels in from the right edge and 15 up from the bottom; on a 1024-wide
		// screen that is (1009, 15). It is then shifted left by one and a half times the figure's
		// half-width and placed at z -35.
		Vector3 newPos = m_OrthoCam.camera.ScreenToWorldPoint(Vector3.right * (InfoManager.GetInstance().GetScreenWidth() - 15 ) + Vector3.up * 15);
		
		newPos -= Vector3.right * gameObject.transform.Find ("Buzz").Find ("Buzznew").renderer.bounds.extents.x * 1.5f;
		newPos.z = - 35;
		
		gameObject.transform.Find ("Buzz").transform.position = newPos;
	}
	
	public void DropInstance ()
	{
		// Makes the fade star a child of this object, so the Destroy below removes it together
		// with the overlay.
		m_FadeStar.parent = transform;
		
		GameObject.Destroy(gameObject);
		// Clearing the static reference right away means any later GetInstance call builds a new
		// overlay.
		m_Singleton = null;
	}
	
	public void LoadLevel (int number, string name = null)
	{	
		// Ignores calls while a load is already running.
		if (m_LoadingProgress != LoadingProgress.LP_Init)
		{
			return;
		}
	
		InfoManager.GetInstance().FireworksEffect(InfoManager.FireworksType.INVALID);
		
		//update some important global info
		InfoManager.GetInstance().SetCurrentLevelRestarted(number == -1);
		// Level numbers: 0 is the main menu, -1 reloads the current scene, and positive values are
		// 1-based levels. Analytics logs the 0-based index, so LoadLevel(3) logs level 2.
		if (number == -1)
		{
			AnalyticsInterface.LogAnalyticsEventWithContext("game_action", "context,stage,action,game_start,type,restart,message,,level,"  + InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName));
		}
		else if (number > 0)
		{
			AnalyticsInterface.LogAnalyticsEventWithContext("game_action", "context,stage,action,game_start,type,,message,,level," + (number - 1));
		}
		
		m_LevelNumber = number;
		
		if (!m_Initialized)
		{
			Init (ActionGUIManager.GetInstance().camera);
		}
		
		// An explicit name only counts for positive numbers; without one, level 3 resolves to
		// GetLevelName(2).
		if (number == 0)
		{
			m_LevelName = SceneMainMenu;
		}
		else if (number == -1)
		{
			m_LevelName = Application.loadedLevelName;
		}
		else if (name != null)
		{
			m_LevelName = name;
		}
		else
		{
			m_LevelName = InfoManager.GetInstance().GetLevelName(number - 1);
		}
		
		m_LoadingProgress = LoadingProgress.LP_FadeIn;
		
		// The menu banner is shown when heading for the menu and hidden in Update once a level's
		// fade-out ends.
		if (m_LevelNumber == 0)
		{
			Debug.Log ("Burstly_ Called menubanner from loading cuz levelnumber is " + m_LevelNumber);
			BurstlyBinding.getShowBanner(BurstlyBinding.LaunchScene.MenuBanner, false );
		}
		
		
		transform.Find("Buzz").Find("Buzznew").renderer.enabled = true;
		
		m_InitTime = Time.time;
		
		SfxManager.GetInstance().Play(SfxManager.Sounds.TS_Button2_1a, 1.0f, 0.8f);
		
		// The theme is chosen by the index of the resolved scene name, so a restart replays the
		// current level's theme.
		if (m_LevelNumber != 0)
		{
			SfxManager.GetInstance().PlayTheme(InfoManager.GetInstance().GetLevelIndex(m_LevelName));
		}
		
		WrieLevelName (number, m_LevelName);
	}
	
	/*
	 * this function is called when the loading screen has just finished loading a new level
	 * it sets up neccessary changes only applicaple for loading
	 * */
	private void PostLoading ()
	{
		// Runs in the frame the new scene finishes loading. Elapsed times are measured from
		// m_LevelInitTimeStamp, so that timestamp must only be reset afterwards, as it is at the
		// end.
		if (m_LevelNumber == 0)
		{
			// A previous index of -1 means no level was played before, so nothing is logged.
			if (InfoManager.GetInstance().GetPreviousLevelIndex() != -1)
			{
				if (InfoManager.GetInstance().m_IsPreviousLevelRestarted)
				{
					AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," +  InfoManager.GetInstance().GetPreviousLevelIndex() + ",location,replay,result,replay,elapsed_time,"  + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
				}
				else
				{
					AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," +  InfoManager.GetInstance().GetPreviousLevelIndex() + ",location,start,result,quit,elapsed_time,"  + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
				}
			}

			TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.LEVEL_SELECTION);
			
			InfoManager.GetInstance().NewOrthoCam(LevelSelectionManager.GetInstance().transform.Find("_camera").camera);
		}
		else if (m_LevelNumber == -1)
		{
			UndeadObjects.GetInstance().SetFloorMaterial(false);
			// In the restart case, timing is logged only when the reloaded scene is a known level.
			if (InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) != -1)
			{
				if (InfoManager.GetInstance().m_IsPreviousLevelRestarted)
				{
					AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," +  InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,replay,result,replay,elapsed_time,"  + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
				}
				else
				{
					AnalyticsInterface.LogAnalyticsEventWithContext("step_timing", "context," +  InfoManager.GetInstance().GetLevelIndex(Application.loadedLevelName) + ",location,start,result,replay,elapsed_time,"  + (Time.time - InfoManager.GetInstance().m_LevelInitTimeStamp));
				}
			}
		}
		else
		{
			UndeadObjects.GetInstance().SetFloorMaterial(false);
		}
		
		InfoManager.GetInstance().SetLevelInitTimeStamp();
		
		UndeadObjects.GetInstance().ReloadLightmaps();
	}
	
	public void NewTimeScale ()
	{
		// Both targets are missing before Init or after Buzz is destroyed, so the call returns
		// early then.
		if (transform.Find ("Buzz") == null || m_AnimationTransform == null) return;
		
		// Speeds are divided by the time scale so the animations keep their real-time pace; a time
		// scale of 0.5 gives the level-end animation speed 2.
		transform.Find ("Buzz").animation["running"].speed = (1 / Time.timeScale) * 0.65f;
		m_AnimationTransform.animation["gui_loading_levelend"].speed = (1 / Time.timeScale);
	}
	
	void Update ()
	{
		//quick fix for new cameras
		//when camera is destroyed, this object is child of that camera and destroyed as well
		//but there are some frames laying in between, where this object and its reders are still active
		//may fail with newer unity version
		if (transform.parent != null)
		{
			transform.localPosition = Vector3.back * 20;
		}
		
		// Phases are checked from last to first in one else-if chain, so at most one phase
		// advances per frame. The fade-out ends when (elapsed / timeScale) * 0.65 exceeds 0.5,
		// which at time scale 1 is after about 0.77 seconds.
		if (m_LoadingProgress == LoadingProgress.LP_LoadingFinished &&
			(Time.time - m_InitTime) / Time.timeScale * 0.65f > 0.5f)
		{
			if (m_LevelNumber != 0)
			{
				BurstlyBinding.getHideBanner(BurstlyBinding.LaunchScene.MenuBanner );
			}
				
			m_LoadingProgress = LoadingProgress.LP_FadeOut;
			
			if (transform.Find ("Buzz") != null)	Destroy (transform.Find ("Buzz").gameObject);
			
			// A level left in READY_FOR_CUTSCENE when the outro ended is switched to ingame input
			// here.
			if (m_LevelNumber != 0 && TouchManager.GetInstance().m_Environment == TouchManager.Environment.READY_FOR_CUTSCENE)
			{
				TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.INGAME);
			}
			
			DropInstance();
		}
		else if (m_LoadingProgress == LoadingProgress.LP_LoadingFinished)
		{
			m_FadeStar.rotation = Quaternion.AngleAxis(360 * Time.time / Time.timeScale * 0.65f, Vector3.forward) * 
				Quaternion.AngleAxis(180, Vector3.up);
			// The star shrinks from 40 and reaches 0 exactly where the phase ends (80 * 0.5 = 40).
			m_FadeStar.localScale = new Vector3(1,1,0) * (40 - 80 * (Time.time - m_InitTime) / Time.timeScale  * 0.65f);
			
			Color col = transform.Find ("Buzz").Find ("Buzznew").renderer.material.color;
			// Alpha falls from 0.4 and reaches 0 after 0.16 seconds.
			col.a = 0.4f - (Time.time - m_InitTime) * 2.5f;
			transform.Find ("Buzz").Find ("Buzznew").renderer.materials[0].SetColor("_Color", col);
			transform.Find ("Buzz").Find ("Buzznew").renderer.materials[1].SetColor("_Color", col);
			
		}
		else if (m_LoadingProgress == LoadingProgress.LP_AnimaitonOutStarted && !m_AnimationTransform.animation.isPlaying)
		{
			// Outro finished: the loading graphic is hidden and the fade-out timer restarts.
			InfoManager.GetInstance().SetVisibility(m_AnimationTransform, false);
			
			m_LoadingProgress = LoadingProgress.LP_LoadingFinished;
			
			if (m_LevelNumber != 0)
			{
				// The GUI is activated only when entering a level; touch input waits in
				// READY_FOR_CUTSCENE until the fade-out ends.
				ActionGUIManager.GetInstance().ActivateGui(true, 0.5f);
				TouchManager.GetInstance().SetEnvironment(TouchManager.Environment.READY_FOR_CUTSCENE);
			}
			
			m_InitTime = Time.time;
		}
		else if (m_LoadingProgress == LoadingProgress.LP_LoadingStarted && m_LoadingOperation.isDone)
		{
			// Load done: the outro plays at a speed corrected for time scale, and PostLoading sets
			// up the new scene in the same frame.
			m_AnimationTransform.animation["gui_loading_levelend"].speed = (1 / Time.timeScale);
			
			m_AnimationTransform.animation.Play("gui_loading_levelend");
			
			m_LoadingProgress = LoadingProgress.LP_AnimaitonOutStarted;
			
			PostLoading ();
			
			PopupManager.GetInstance().DestroyPopup(PopupManager.PopupWindow.NO_WINDOW);
			
			m_InitTime = Time.time;
		}
		else if (m_LoadingProgress == LoadingProgress.LP_LoadingStarted)
		{
			//wait
		
		}
		else if (m_LoadingProgress == LoadingProgress.LP_AnimationInStarted && !m_AnimationTransform.animation.isPlaying)
		{
			m_LoadingProgress = LoadingProgress.LP_LoadingStarted;
		
			// The scene being left is stored as the previous level before loading starts;
			// PostLoading reads it for menu analytics.
			InfoManager.GetInstance().SetPreviousLevelIndex(InfoManager.GetInstance ().GetLevelIndex(Application.loadedLevelName));
			
			m_LoadingOperation = Application.LoadLevelAsync(m_LevelName);
			
			// Detaching from the old camera makes the overlay a root object again, so unloading
			// that camera's scene does not take the overlay with it.
			transform.parent = null;
			// Lowers the priority of the background loading thread while the overlay animates.
			Application.backgroundLoadingPriority = ThreadPriority.Low;
		}
		else if (m_LoadingProgress == LoadingProgress.LP_FadeFinished && !m_AnimationTransform.gameObject.active)
		{
			// The loading graphic is shown once it is inactive. The blue B pieces stay hidden for
			// every scene except the main menu.
			InfoManager.GetInstance().SetVisibility(m_AnimationTransform, true);
			
			if (m_LevelName != SceneMainMenu)
			{
				InfoManager.GetInstance().SetVisibility(m_AnimationTransform.Find("gui_loading_blueB"), false);
				InfoManager.GetInstance().SetVisibility(m_AnimationTransform.Find("gui_loading_blueframeB"), false);
			}
			
			m_AnimationTransform.animation["gui_loading_levelstart"].speed = (1 / Time.timeScale);
			
			m_LoadingProgress = LoadingProgress.LP_AnimationInStarted;
		}
		else if (m_LoadingProgress == LoadingProgress.LP_FadeIn && (Time.time - m_InitTime) > 0.5f)
		{
			// FadeIn lasts 0.5 seconds of game time; the star snaps to 50, which is where the
			// growth formula ends at time scale 1 (100 * 0.5).
			m_FadeStar.localScale = new Vector3(1,1,0) * 50;
			m_LoadingProgress = LoadingProgress.LP_FadeFinished;
			
			m_InitTime = Time.time;
		}
		else if (m_LoadingProgress == LoadingProgress.LP_FadeIn)
		{
			// At time scale 1 this is one full turn per second, derived from absolute time.
			m_FadeStar.rotation = Quaternion.AngleAxis(360 * Time.time / Time.timeScale, Vector3.forward) * 
				Quaternion.AngleAxis(180, Vector3.up);
			m_FadeStar.localScale = new Vector3(1,1,0) * 100 * (Time.time - m_InitTime) / Time.timeScale;
			
			Color col = transform.Find ("Buzz").Find ("Buzznew").renderer.material.color;
			// Alpha rises at 3.5 per second and passes 1 after about 0.29 seconds.
			col.a = (Time.time - m_InitTime) * 3.5f;
			transform.Find ("Buzz").Find ("Buzznew").renderer.materials[0].SetColor("_Color", col);
			transform.Find ("Buzz").Find ("Buzznew").renderer.materials[1].SetColor("_Color", col);
			
			transform.Find ("Buzz").animation["running"].speed = (1 / Time.timeScale) * 0.65f;
		}
	}
	
	void WrieLevelName (int num, string name)
	{
		
		// No caption is shown for the main menu.
		if (num == 0) return;

		// The number is replaced by the index looked up from the resolved name, so restarts and
		// named loads also get a caption; index 2 yields "3. " followed by the upper-cased
		// caption.
		num = InfoManager.GetInstance().GetLevelIndex(name);
		name = InfoManager.GetInstance().GetLevelCaption (num);
		GameObject current = TextManager.GetInstance().GetWord(string.Empty + (num + 1) + ". " + name.ToUpper(), TextManager.TextSkin.F_Blue, 
			TextManager.Align.ACenter, null, 1.0f);
		
		current.transform.parent = m_AnimationTransform.Find ("gui_loading_blueframe");
		current.transform.localPosition = Vector3.forward * 1.0f + Vector3.up * 0.115f;
		// Captions with more than 30 child objects get a slightly narrower x scale, 0.29 instead
		// of 0.3.
		if (current.transform.childCount > 30)
		{
			current.transform.localScale = new Vector3 (0.29f,0.6f,0.3f);
		}
		else
		{
			current.transform.localScale = new Vector3 (0.3f,0.6f,0.3f);
		}
		
		// Hides the loading graphic again now that the caption sits under it; the LP_FadeFinished
		// step shows it.
		InfoManager.GetInstance().SetVisibility(m_AnimationTransform, false);
	}
}
