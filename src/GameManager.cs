/*
 * Acts as a scene-wide service locator: each property finds an object in the scene or on the
 * player the first time it is read, caches it, and callers reach it through GameManager.Instance.
 * When enabled, it waits for the end of the frame and, only if _keepManager is set, starts loading
 * the MainMenu scene in the background while ads, billing and data are initialised. The new scene
 * may activate only after the data manager reports completion. Update keeps a real-time frame
 * delta that WaitForRealSeconds uses, so that wait ignores Time.timeScale.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TouchScript.Gestures;

public class GameManager : MonoBehaviour
{
	/// <summary>
	/// Records which menu is current; Awake resets it to MainMenu.
	/// </summary>
	public enum MenuLoader
	{
		MainMenu,
		WorldMap
	}

    /// <summary>
    /// When true, Awake keeps this object across scene loads and DoInit runs Init; when false,
    /// neither happens.
    /// </summary>
    public bool _keepManager = false;

    private static GameManager _instance;
    public static GameManager Instance
    {
        get
        {
            // Found on first access and cached. FindObjectOfType returns whichever active instance
            // Unity finds first, so nothing here stops two managers from existing at once.
            if (_instance == null)
            {
                _instance = FindObjectOfType<GameManager>();
            }

            return _instance;
        }
    }

    private MenuLoader _currentMenu;

	private GameObject _player;
    public GameObject Player
    {
        get
        {
            // Unity's overloaded null check treats a destroyed object as null. This lookup and the
            // other cached ones therefore search again after the cached object is destroyed, for
            // example by a scene change.
            if (_player == null)
            {
                _player = GameObject.FindGameObjectWithTag("Player");
            }

            return _player;
        }
    }

    private GameObject _madu;
    public GameObject Madu
    {
        get
        {
            if (_madu == null)
            {
                _madu = GameObject.FindGameObjectWithTag("Madu");
            }

            return _madu;
        }
    }

	private Camera _camera;
    public Camera MainGameCamera
    {
        get
        {
            if (_camera == null)
            {
                _camera = Camera.main;
            }

            return _camera;
        }
    }

	private TapGesture _globalTapGesture;
	public TapGesture GlobalTapGesture
	{
		get
		{
			if (_globalTapGesture == null)
			{
				// Unlike the other gesture getters, a missing LevelAreas object returns null here
				// instead of being dereferenced. Nothing is cached in that case, so the search
				// repeats on the next call.
				GameObject levelAreas = GameObject.FindGameObjectWithTag("LevelAreas");

				if (levelAreas == null)
				{
					return null;
				}

				_globalTapGesture = levelAreas.GetComponent<TapGesture>();
			}

			return _globalTapGesture;
		}
	}

	private ScaleGesture _globalScaleGesture;
    public ScaleGesture GlobalScaleGesture
    {
        get
        {
            if (_globalScaleGesture == null)
            {
                _globalScaleGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<ScaleGesture>();
            }

            return _globalScaleGesture;
        }
    }

	private FlickGesture _globalFlickGesture;
    public FlickGesture GlobalFlickGesture
    {
        get
        {
            if (_globalFlickGesture == null)
            {
                _globalFlickGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<FlickGesture>();
            }

            return _globalFlickGesture;
        }
    }

	private PanGesture _globalPanGesture;
    public PanGesture GlobalPanGesture
    {
        get
        {
            if (_globalPanGesture == null)
            {
                _globalPanGesture = GameObject.FindGameObjectWithTag("LevelAreas").GetComponent<PanGesture>();
            }

            return _globalPanGesture;
        }
    }

	private UIController _uiController;
    public UIController UIContoller
    {
        get
        {
            if (_uiController == null)
            {
                _uiController = FindObjectOfType<UIController>();
            }
            
            return _uiController;
        }
    }
    
	private PauseGame _pauseGame;
	public PauseGame PauseGame
	{
		get
		{
			if (_pauseGame == null)
			{
				_pauseGame = PauseGame.Instance;
			}

			return _pauseGame;
		}
	}

	private LevelSequence _levelSequence;
	public LevelSequence LevelSequence
	{
		get
		{
			if (_levelSequence == null)
			{
				_levelSequence = LevelSequence.Instance;
			}

			return _levelSequence;
		}
	}

	
	private ActionManager _actionManager;
	public ActionManager ActionManager
	{
		get
		{
			if (_actionManager == null)
			{
				// Built on Player, so it works only when an object tagged Player exists.
				_actionManager = Player.GetComponent<ActionManager>();
			}

			return _actionManager;
		}
	}
    
	private LevelProperties _levelProperties;
	public LevelProperties LevelProperties
	{
		get
		{
			if (_levelProperties == null)
			{
				_levelProperties = FindObjectOfType<LevelProperties>();
			}

			return _levelProperties;
		}
	}

	private Transform _itemEquipLocation;
	public Transform ItemEquipmentLocation
	{
		get
		{
			if (_itemEquipLocation == null)
			{
				_itemEquipLocation = Player.FindChildByTag("ItemEquipmentLocationCentre").transform;
			}

			return _itemEquipLocation;
		}
	}

	private SkinsHandler _skinsHandler;
	public SkinsHandler SkinsHandler
	{
		get
		{
			if (_skinsHandler == null)
			{
				_skinsHandler = GetComponent<SkinsHandler>();
			}

			return _skinsHandler;
		}
	}

    /// <summary>
    /// Not cached: each access forwards to the singleton's own Instance.
    /// </summary>
    public SignInManager SignInManager
    {
        get
        {
            return SignInManager.Instance;
        }
    }

	
    public DataManager DataManager
    {
        get
        {
            return DataManager.Instance;
        }
    }

	public AdvertManager AdvertManager
    {
        get
        {
            return AdvertManager.Instance;
        }
    }

	public MenuLoader CurrentMenu
	{
		get
		{
			return _currentMenu;
		}
		set
		{
			_currentMenu = value;
		}
	}

	private LevelMarkerManager _levelMarkerManager;
	public LevelMarkerManager LevelMarkerManager
	{
		get
		{
			if (_levelMarkerManager == null)
			{
				_levelMarkerManager = FindObjectOfType<LevelMarkerManager>();
			}

			return _levelMarkerManager;
		}
	}

	private GraphicsQuality _graphicsQuality;
	public GraphicsQuality GraphicsQuality
	{
		get
		{
			if (_graphicsQuality == null)
			{
				_graphicsQuality = GetComponent<GraphicsQuality>();
			}

			return _graphicsQuality;
		}
	}

	/// <summary>
	/// Lets code without its own MonoBehaviour run coroutines on this object; they stop if this
	/// object is disabled or destroyed.
	/// </summary>
	public Coroutine CoroutineProvider(IEnumerator routine)
	{
		return StartCoroutine(routine);
	}

	public void Init()
	{
		// Loading starts at once, but setting allowSceneActivation to false holds the switch, with
		// progress paused near completion, until OnDataManagerInitDone releases it.
		_loadScene = Application.LoadLevelAsync("MainMenu");
		_loadScene.allowSceneActivation = false;

        AdvertManager.Instance.Init();

        BillingManager.Instance.Init();
		// This callback is the only place the pending scene load is released, so if data
		// initialisation never reports back, the MainMenu scene never activates.
		DataManager.Instance.Init(OnDataManagerInitDone);
	}

	AsyncOperation _loadScene;
	private float _deltaTime;
	private float _previousRealTimeSinceStartup;

	/// <summary>
	/// Adds up the real-time deltas measured in Update, which runs before yield-null coroutines
	/// resume each frame. For example, waiting 0.5 seconds at 20 frames per second ends after about
	/// ten frames, whatever Time.timeScale is.
	/// </summary>
	public IEnumerator WaitForRealSeconds(float seconds)
	{
		float elapsedTime = 0;

		while(elapsedTime < seconds)
		{
			yield return null;
			elapsedTime += _deltaTime;
		}
	}

	private IEnumerator DoInit()
	{
		// Defers Init to the end of the first frame after enabling. Because OnEnable starts this
		// each time the component is enabled, re-enabling a kept manager calls Init again.
		yield return new WaitForEndOfFrame();

        if (_keepManager)
        {
            Init();
        }
	}

	protected void Awake()
    {
        if (_keepManager)
        {
            DontDestroyOnLoad(gameObject);
        }
		
		CurrentMenu = MenuLoader.MainMenu;
    }

    protected void OnEnable()
    {
        StartCoroutine(DoInit());
    }

	protected void Update()
	{
		float t = Time.realtimeSinceStartup;
		// On the first frame the previous stamp is zero, so the delta equals all the time since
		// startup.
		_deltaTime = t - _previousRealTimeSinceStartup;
		_previousRealTimeSinceStartup = t;

		// Clamped so a running wait never goes backwards.
		if (_deltaTime < 0f)
		{
			_deltaTime = 0;
		}
	}

	private void OnDataManagerInitDone()
	{
		DataManager.GameSettings.Set("IsBetaVersion", false);
		// Releases the MainMenu load that has been held since Init.
		_loadScene.allowSceneActivation = true;
	}
}
