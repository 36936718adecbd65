/*
 * Keeps one persistent object that decides when to offer a rating prompt and records the answer in
 * PlayerPrefs, with every key suffixed by VERSION so each version keeps its own answers. Start
 * reads the stored flags and, for a player who was asked but has not rated, sets
 * MainMenu.ShowRatingAfterGame once 14 days have passed since a "no thanks", or once a "not now"
 * countdown reaches zero. Ask opens the RateScreen prefab; ButtonClicked stores the choice and, on
 * Yes, opens the store page for market. The Escape key quits the application.
 */
using UnityEngine;

public class RateOurGame : MonoBehaviour
{
	const string VERSION = "1.23";
	public float initial_time = 60;

	public static bool ShowingRateScreen;
	
	public static RateOurGame Singleton = null;
	
	public static AndroidMarket market;
	// Use this for initialization
	void Awake()
	{
		Singleton = this;
		DontDestroyOnLoad(gameObject);
	}

	// Update is called once per frame
	void Update()
	{
		if(Input.GetKey (KeyCode.Escape)){
			Application.Quit();
		}
	}
	
	float startTime;
	int lastTimeAsked=-1;
	int runsUntilAsk = -1;
	
	bool asked;
	bool rated;
	bool noThanks;
	
	void Start()
	{
		if(PlayerPrefs.HasKey("asked"+VERSION))
		{
			asked = true;
		}
		if(PlayerPrefs.HasKey("rated"+VERSION))
		{
			rated = true;
		}
		if(PlayerPrefs.HasKey("noThanks"+VERSION))
		{
			noThanks = true;
		}
		

		if(PlayerPrefs.HasKey("lastTimeAsked"+VERSION))
		{
			lastTimeAsked = PlayerPrefs.GetInt("lastTimeAsked"+VERSION);
		}
		if(!rated)
		{
			if(asked)
			{
				if(noThanks)
				{
					if(lastTimeAsked!=-1)
					{
						int daysAgo=0;
						if(System.DateTime.Now.DayOfYear < lastTimeAsked)
						{
							// Handles a new year: asked on day 360 and now day 5 gives 365 - 360 +
							// 5 = 10 days.
							daysAgo = 365-lastTimeAsked+System.DateTime.Now.DayOfYear;
						}
						else
						{
							daysAgo = System.DateTime.Now.DayOfYear- lastTimeAsked;
						}
						
						if(daysAgo>=14)
						{
							PlayerPrefs.DeleteKey("noThanks"+VERSION);
							MainMenu.ShowRatingAfterGame = true;
						}
					}
				}
				
				if(PlayerPrefs.HasKey("runsUntilAsk"+VERSION))
				{
					runsUntilAsk = PlayerPrefs.GetInt("runsUntilAsk"+VERSION);
					// Counts down once per start; "Not Now" stores 2, so the second later start
					// reaches 0, drops the key and sets the flag.
					runsUntilAsk -- ;
					
					PlayerPrefs.SetInt("runsUntilAsk"+VERSION,runsUntilAsk);
					
					if(runsUntilAsk == 0)
					{
						PlayerPrefs.DeleteKey("runsUntilAsk"+VERSION);
						MainMenu.ShowRatingAfterGame = true;
					}
				}
			}
		}
	}
	
	public void Ask(bool force)
	{
		if(rated) return;
		
		// After any answer only a forced call shows the screen again, and a rated player never
		// sees it.
		if(asked)
		if(!force)
			return;
		
		ShowingRateScreen = true;
	
		Instantiate(Resources.Load("Prefabs/HUD/RateScreen"));
	}
	
public void ButtonClicked(string name)
{
	ShowingRateScreen = false;

	// The day of year is what Start compares against for the 14-day wait.
	PlayerPrefs.SetInt("lastTimeAsked"+VERSION ,System.DateTime.Now.DayOfYear);


	PlayerPrefs.SetInt("asked"+VERSION ,1);

	asked = true;
	startTime = Time.time;
	if(name == "Yes")
	{
		rated = true;

		PlayerPrefs.SetInt("rated"+VERSION,1);
		
		switch(market)
		{
		case AndroidMarket.GOOGLE_PLAY:
			Application.OpenURL("market://details?id=nl.privolix.Chameleon");
			break;
		case AndroidMarket.AMAZON:
			Application.OpenURL("amzn://apps/android?p=nl.privolix.MunchTime");
			break;
		}
	}
	else if(name == "Not Now")
	{
		
		PlayerPrefs.SetInt("runsUntilAsk"+VERSION,2);
	}
	else
	{
		PlayerPrefs.SetInt("noThanks"+VERSION,1);
	}


}
}
