/*
 * Builds each gameplay level at runtime from a text asset and moves play through themes and
 * levels. Awake starts the music and fills the static theme table. Start hides the tap prompt and
 * runs Startup. Startup advances the level index when a next-level request is pending; after a
 * theme's last level it returns to the main menu, and otherwise it loads the current level.
 * NextLevel and Reset close the menu transition, whose callback clears non-persistent root objects
 * and schedules Startup again. Load instantiates one prefab per semicolon-separated line, and
 * DoneLoading then labels the level, reopens the transition and raises loadFinished.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class LevelLoader : MonoBehaviour {
	public GameObject menuButton;
	public GameObject resetButton;
	
	private GameObject tapToStart;

	/// <summary>
	/// Raised at the end of DoneLoading, after the level is built and the transition reopened; it
	/// is skipped while no listener has subscribed.
	/// </summary>
	public static LoadFinishedEvent loadFinished;
	public delegate void LoadFinishedEvent();

	LoadSkyMaterial bgSky;
	
	private GameObject musicInstance;
	private static LevelLoader instance = null;
	/// <summary>
	/// Theme table indexed by currentTheme; Awake appends terrarium, mystic, desert and jungle in
	/// that order, so index 0 is terrarium and 3 is jungle.
	/// </summary>
	private static List<String[]> levels = new List<String[]>();

	public bool doneLoading = false;
	/// <summary>
	/// Each theme holds 21 resource names under Levels/, so currentLevel runs from 0 to 20 within a
	/// theme.
	/// </summary>
	public static String[] TERRARIUM = new String[]{ "terrarium_level_1",
	    "terrarium_level_2", "terrarium_level_3", 
	    "terrarium_level_4", "terrarium_level_5",
	    "terrarium_level_6", "terrarium_level_7", "terrarium_level_8", "terrarium_level_9",
	    "terrarium_level_10", "terrarium_level_11", "terrarium_level_12", "terrarium_level_13",
	    "terrarium_level_14", "terrarium_level_15", "terrarium_level_16", "terrarium_level_17",
	    "terrarium_level_18", "terrarium_level_19", "terrarium_level_20", "terrarium_level_21" }; 
	
	public static String[] MYSTIC = new String[]{ "mystic_level_1",
	    "mystic_level_2", "mystic_level_3",
	    "mystic_level_4", "mystic_level_5",
	    "mystic_level_6", "mystic_level_7", "mystic_level_8", "mystic_level_9",
	    "mystic_level_10", "mystic_level_11", "mystic_level_12", "mystic_level_13",
	    "mystic_level_14", "mystic_level_15", "mystic_level_16", "mystic_level_17",
	    "mystic_level_18", "mystic_level_19", "mystic_level_20", "mystic_level_21"};
	    
	public static String[] DESERT = new String[]{ "desert_level_1",
	    "desert_level_2", "desert_level_3",
	    "desert_level_4", "desert_level_5",
	    "desert_level_6", "desert_level_7", "desert_level_8", "desert_level_9",
	    "desert_level_10", "desert_level_11", "desert_level_12", "desert_level_13",
	    "desert_level_14", "desert_level_15", "desert_level_16", "desert_level_17",
	    "desert_level_18", "desert_level_19", "desert_level_20", "desert_level_21"};
	    
	public static String[] JUNGLE = new String[]{ "jungle_level_1",
	    "jungle_level_2", "jungle_level_3", 
	    "jungle_level_4", "jungle_level_5",
	    "jungle_level_6", "jungle_level_7", "jungle_level_8", "jungle_level_9",
	    "jungle_level_10", "jungle_level_11", "jungle_level_12", "jungle_level_13",
	    "jungle_level_14", "jungle_level_15", "jungle_level_16", "jungle_level_17",
	    "jungle_level_18", "jungle_level_19", "jungle_level_20", "jungle_level_21"};

	/// <summary>
	/// Zero-based and static, so they survive scene loads; DoneLoading shows them one-based.
	/// </summary>
	internal static int currentLevel = 0;
	internal static int currentTheme = 0;
	/// <summary>
	/// Set to Time.time when DoneLoading finishes a level.
	/// </summary>
	internal static float startTime = 0;

	// Makes this class a singleton
	public static LevelLoader Instance
    {
        get
        {        
		// Creates a GameObject carrying a LevelLoader when none has registered yet.
		if (instance == null)
		{ 
			instance = new GameObject("LevelLoader", typeof(LevelLoader)).GetComponent<LevelLoader>();
		}
		return instance;
        }
    }	

	void Awake()
	{
	    if(!musicInstance)
	    {
	      // Music plays unless the "Music" preference exists and equals 0; a missing key counts as
	      // music on.
	      if((PlayerPrefs.HasKey("Music") && PlayerPrefs.GetInt("Music") == 0) == false)
	      {
              // Theme 3 is jungle and gets its own music prefab.
              if (currentTheme == 3)
              {
                  musicInstance = Instantiate(Resources.Load("Prefabs/GameMusicJungle")) as GameObject;
              }
              else { musicInstance = Instantiate(Resources.Load("Prefabs/GameMusic")) as GameObject; }
              // The name "Music" lets Clear keep it across reloads and lets Startup find and
              // destroy it before leaving for the main menu.
              musicInstance.name = "Music";
            }
	    }
	    
	    // In the scene named "empty" no level is built: loading is flagged done, and neither the
	    // theme table nor instance is filled.
	    if(Application.loadedLevelName == "empty")
	    {
	        doneLoading = true;
	        return;
	    }
	    
 	   	levels.Add(TERRARIUM);
 	   	levels.Add(MYSTIC);
 	   	levels.Add(DESERT);
	    levels.Add(JUNGLE);

		// Registers this loader so the Instance getter returns it instead of creating another.
		instance = this;
	}
	
	void OnDestroy()
	{
	    musicInstance = new UnityEngine.Object() as GameObject;
        musicInstance = null;
	}
	public void HideTapToStart()
	{
        if(tapToStart)
            tapToStart.SetActiveRecursively(false);
	}
	public void ShowTapToStart()
	{
        if(tapToStart)
            tapToStart.SetActiveRecursively(true);
	}
	// Use this for initialization
	void Start () {
		bgSky = FindObjectOfType(typeof(LoadSkyMaterial)) as LoadSkyMaterial;
		// Found by name here, so HideTapToStart and ShowTapToStart do nothing before Start runs or
		// when the scene has no such object.
		tapToStart = GameObject.Find("TapToStart");
								
	    HideTapToStart();			
	
	    if(Application.loadedLevelName == "empty")
	        return;

	    Startup();	    
	}
	
	/// <summary>
	/// Set by NextLevel and consumed by Startup; static so it survives the transition and the
	/// Invoke delay, while Reset leaves it false so the same level reloads.
	/// </summary>
	private static bool next = false;
	
	private void Startup()
	{
	    if(next)
	    {
	    currentLevel++;
	        // Example: theme 0, level 20 with next set gives currentLevel 21, not below the 21
	        // entries, so it wraps to level 0 of theme 1 and the main menu opens with offset -1200
	        // on page 1.
	        if(currentLevel >= levels[currentTheme].Length)
	        {
	            currentLevel = 0;
	            currentTheme++;
	            LevelMenu.startingOffset = -1200*currentTheme;
	            Menu.pageOffset = currentTheme;
	            if(GameObject.Find("Music"))
		      		Destroy(GameObject.Find("Music"));
	            HudManager.firstMenu = typeof(LevelMenu);
	            Application.LoadLevel("mainmenu");
	            next = false;
	            return;
	        }
	    }
	    // Cleared on the loading path too, so a later Reset does not advance again.
	    next = false;
	    
	    
	    // Builds the level now; Load itself schedules DoneLoading 0.1 s later.
	    LoadNextLevel();
	    GameObject optionMenu = new GameObject("OptionsMenu", typeof(OptionsMenuInGame));
	    optionMenu.layer = 14;
	    
	    
	    // The score screen's TextSprite children are initialized; the local reference is then
	    // dropped while the object stays in the scene.
	    GameObject scoreScreen = Instantiate(Resources.Load("prefabs/HUD/ScoreScreen")) as GameObject;
	    TextSprite[] tSprites = scoreScreen.GetComponentsInChildren<TextSprite>();
	    
	    foreach(TextSprite t in tSprites)
	         t.Init();
	    scoreScreen = new UnityEngine.Object() as GameObject;
	    scoreScreen = null;
	}
	
	/// <summary>
	/// Sets the zero-based theme and level that the next Startup loads; nothing here checks the
	/// range, so they must fit the table (0 to 3, 0 to 20).
	/// </summary>
	public void SetLevels(int themeID, int startingAt)
	{
	    currentTheme = themeID;
	    currentLevel = startingAt;
	}
	
	private void LoadNextLevel()
	{
	    LoadLevel(currentLevel);
	}
	
	private static bool alreadyLoading = false;
	
	public static void NextLevel()
	{
	    if(alreadyLoading)
	        return;
	    
	    next = true;
	    // alreadyLoading is set in ClearAndLoad and cleared in DoneLoading, so a second NextLevel
	    // call during the load is ignored; during the transition ClearAndLoad stays subscribed once.
	    MenuTransition.Instance.transition -= ClearAndLoad;
	    MenuTransition.Instance.transition += ClearAndLoad;
	    // ClearAndLoad runs from the transition event, so the clearing and reload happen in that
	    // callback rather than here.
	    MenuTransition.Instance.Close(1);
	}
	
	/// <summary>
	/// Unsubscribes itself first so it runs once per request, then clears the scene and schedules
	/// Startup.
	/// </summary>
	private static void ClearAndLoad()
	{
	    alreadyLoading = true;
	    MenuTransition.Instance.transition -= ClearAndLoad;
	    Instance.Clear();
	    Instance.Continue();
	}
	
	private void Continue()
	{
	    // Startup is invoked by its name string after 0.25 s, so renaming Startup breaks this call
	    // without a compile error.
	    Invoke("Startup", 0.25f);
	}
	
	public static void Reset()
	{
	    // Unlike NextLevel, this does not set next or check alreadyLoading, so Startup reloads the
	    // current level. A second call during the transition subscribes nothing more.
	    MenuTransition.Instance.transition -= ClearAndLoad;
	    MenuTransition.Instance.transition += ClearAndLoad;	
	    MenuTransition.Instance.Close(1);
	}
	
	private void LoadLevel(int index)
	{
		// Example: currentTheme 2 and index 4 load the resource "Levels/desert_level_5".
		Load(levels[currentTheme][index]);
	}
	
	private void Clear() {
	    // Only parentless objects are checked; destroying a root also removes its children.
	    UnityEngine.Object[] objects = FindObjectsOfType(typeof(GameObject));
	    foreach (GameObject o in objects)
			if(o && o.transform.parent == null)
			{
				switch(o.name)
				{
					case "MenuTransition":
					case "LevelName":
					case "SpriteAnimationPump":
					case "Music":
					case "MenuButton":
					case "AudioManager":
					case "HudManager":
					case "Load":
					case "ResetButton":
					case "PauseManager":
					case "iCloudManager":
					case "GameCenterManager":					
					case "UICamera":
					case "BGCamera":
					case "RateOurGame":
					case "EtceteraManager":
					case "Performance":
						// continue skips DestroyImmediate for these kept objects; the break in
						// default only leaves the switch.
						continue;
					default:
						break;
				}
				DestroyImmediate(o);
			}
		// Per-level counters start again from zero for the next Load.
		AnchorPoint.numFlowers = 0;
		Star.numStars = 0;
		Paint.numPaint = 0;
		System.GC.Collect();
	}
	
	/// <summary>
	/// Each line describes one object as semicolon-separated fields: prefab name under LevelPieces,
	/// position x y z, Euler rotation x y z, scale x y z, then extra fields read in a fixed order
	/// set by the components the prefab has.
	/// </summary>
	private void Load(String levelName) {
	    AnchorPoint.numFlowers = 0;
	    Star.numStars = 0;
	    Paint.numPaint = 0;
	
		UnityEngine.Object loadedLevel = Resources.Load("Levels/"+levelName);
		
		string text = (loadedLevel as TextAsset).text;
		string[] texts = text.Split('\n');
		
		foreach(String line in texts)
		{
			String[] objInfo = line.Split(new char[]{';'});
			// An empty first field ends the whole level, not just this line, so nothing after a
			// blank line is loaded.
			if(objInfo[0]== string.Empty)
				break;
			
			// infoIndex advances past each consumed field, so the component sections below must
			// read fields in the order the file writes them.
			int infoIndex=0;
			// These two entries may appear in level files but are never instantiated.
			if(objInfo[0] == "PauseManager" ||
				objInfo[0] == "SpriteMeshListener")
					continue;
		
			
			// InvariantCulture keeps "1.5" parsing the same under locales with a comma decimal
			// separator. Example: Grass;1;2;0;0;0;90;1;1;1 places Grass at (1,2,0), turned 90
			// degrees about z, at unit scale.
			GameObject levelObject = (GameObject)Instantiate(Resources.Load("LevelPieces/"+objInfo[infoIndex++]),
															new Vector3(float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																		float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																		float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture)), 
															Quaternion.Euler(float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																			float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																			float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture)));
														 
			levelObject.transform.localScale = new Vector3(float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																		float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture), 
																		float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture));
										

			// The Camera entry carries eight bounds after the scale, then an optional theme number
			// cast to CameraFollow.Theme.
			if(objInfo[0] == "Camera")
			{
				CameraFollow camFollow = levelObject.GetComponent<CameraFollow>();
				camFollow.XMIN = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.XMAX = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.YMIN = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.YMAX = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.xViewMin = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.xViewMax = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				camFollow.yViewMin = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
                camFollow.yViewMax = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
                
                if(infoIndex < objInfo.Length)
                    camFollow.theme = (CameraFollow.Theme)int.Parse(objInfo[infoIndex++]);
			}
			
			// Optional fields are read only while infoIndex < objInfo.Length, so lines without
			// them keep the prefab's values.
			if(levelObject.GetComponent<Parralax>() != null && infoIndex < objInfo.Length)
				levelObject.GetComponent<Parralax>().parralaxModifier = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
			
			if(levelObject.GetComponent<SwingBall>() != null && infoIndex < objInfo.Length)
				levelObject.GetComponent<SwingBall>().anchorOffset = new Vector3(float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture),
																				float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture),
																				float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture));
																			
																			
		    // Font type number, text, centre flag (non-zero is true), then optional scale; the
		    // text cannot contain ';' because it would split the field.
		    if(levelObject.GetComponent<TextSprite>() != null)
			{
				levelObject.GetComponent<TextSprite>().fontType = (TextSprite.FontType)int.Parse(objInfo[infoIndex++]);
				levelObject.GetComponent<TextSprite>().Text = objInfo[infoIndex++];
				levelObject.GetComponent<TextSprite>().Center = (int.Parse(objInfo[infoIndex++]) != 0);
				if(infoIndex < objInfo.Length)
					levelObject.GetComponent<TextSprite>().Scale = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
			}
			
			// Distance and speed are required here, so a line without them throws.
			if(levelObject.GetComponent<TutorialArrow>() != null)
			{
				levelObject.GetComponent<TutorialArrow>().distance = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				levelObject.GetComponent<TutorialArrow>().speed = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
			}
			
			// Box size, box center, then the ignoreOnce and disable flags, all required.
			if(levelObject.GetComponent<EnableOnTrigger>() != null)
			{
				BoxCollider tBox = levelObject.GetComponent<BoxCollider>();
				Vector3 tVector;
				tVector.x = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tVector.y = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tVector.z = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tBox.size = tVector;
				
				Vector3 tCenter;
				tCenter.x = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tCenter.y = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tCenter.z = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);
				tBox.center = tCenter;
				
				
				levelObject.GetComponent<EnableOnTrigger>().ignoreOnce = (int.Parse(objInfo[infoIndex++]) != 0);
				levelObject.GetComponent<EnableOnTrigger>().disable = (int.Parse(objInfo[infoIndex++]) != 0);
			}
			
			// Section count, then the steel flag (non-zero is true).
			if(levelObject.GetComponent<WindFunnel>() != null)
			{
			    levelObject.GetComponent<WindFunnel>().sections = int.Parse(objInfo[infoIndex++]);
			    levelObject.GetComponent<WindFunnel>().shouldSpawnSteel = (int.Parse(objInfo[infoIndex++]) != 0);
			}
			
			// Each field is optional in turn: flesh-eating flag (exactly 1 is true), then
			// distance, then facing right (exactly 1 is true).
			if(levelObject.GetComponent<AnchorPoint>() != null && infoIndex < objInfo.Length)
			{
				levelObject.GetComponent<AnchorPoint>().FleshEating = int.Parse(objInfo[infoIndex++]) == 1;
				if(infoIndex < objInfo.Length)
				{
					levelObject.GetComponent<AnchorPoint>().distance = float.Parse(objInfo[infoIndex++], CultureInfo.InvariantCulture);		
					if(infoIndex < objInfo.Length)
						levelObject.GetComponent<AnchorPoint>().LookingRight = int.Parse(objInfo[infoIndex++]) == 1;
				}
			}
			
			// Instantiate names the copy "Name(Clone)"; cutting at the first '(' restores "Name",
			// so the switch below and Clear's kept names match.
			String trimmedName = levelObject.name;
			trimmedName = trimmedName.Split('(')[0];
			levelObject.name = trimmedName;
			
			// Only objects with a Sprite component and one of these names are marked static.
			if(levelObject.GetComponent<Sprite>())
			{
                switch (levelObject.name)
                {
                    case "BigBush":
                    case "Grass":
                    case "SmallBush":
                    case "Thorn":
                    case "ThornBot":
                    case "ThornTop":
                        levelObject.isStatic = true;
                        break;
                } 
			}
		}	
		
		// DoneLoading is invoked by its name string after 0.1 s.
		Invoke("DoneLoading", 0.1f);
	}

	void LateUpdate () 
	{
       // Keeps the loader at the main camera's position every frame, whenever a main camera
       // exists.
       if(Camera.main)
            transform.position = Camera.main.transform.position;
	}
	
	private void DoneLoading()
	{
	    GameObject LevelNameText = GameObject.Find("LevelName");
     	 // Needs an object named LevelName with a TextSprite; theme 0 level 4 shows as "1-5".
     	 LevelNameText.GetComponent<TextSprite>().Text = (currentTheme + 1) + "-" + (currentLevel + 1);
	     LevelNameText.GetComponent<TextSprite>().Init();        
        
        MenuTransition.Instance.Open();
        
        // Clearing this re-enables NextLevel for the next request.
        alreadyLoading = false;
        doneLoading = true;
        startTime = Time.time;
        if(loadFinished != null)
            loadFinished();
	}
}
