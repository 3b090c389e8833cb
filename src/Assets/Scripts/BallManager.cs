/*
 * Holds the special-ball catalogue and the player's saved progress as a singleton found or created
 * on demand. Init loads level, money, experience and user id through LoadBasic, then fills
 * parallel arrays indexed by the BALL_* constants: unlock state and amounts read from PlayerPrefs,
 * plus fixed experience, damage, price, text and store ids. Gameplay edits the unlocks and amounts
 * in memory, and Save writes them back under keys such as "unlockball"+index and
 * "amountball"+index. BackUpLevelValues snapshots money, experience, amounts and unlocks at level
 * start, and ResetLevelValues restores and saves that snapshot. The Tutorial methods each report
 * true only the first time a tutorial is ever requested.
 */
using UnityEngine;

public class BallManager : StateManager {
	/// <summary>
	/// Each BALL_* constant is an index into every per-ball array, so the indexes must stay 0 to
	/// TOTAL_NUMBER_BALLS - 1.
	/// </summary>
	public const int TOTAL_NUMBER_BALLS = 7;
	public const int BALL_NORMAL = 0;
	public const int BALL_ICE = 1;
	public const int BALL_BIG = 2;
	public const int BALL_EXPLODE = 3;
	public const int BALL_THREE = 4;
	public const int BALL_GUIDED = 5;
	public const int BALL_NUCLEAR = 6;
	
	public const int DAMAGE_NORMAL = 100;
	public const int DAMAGE_ICE = 0;
	public const int DAMAGE_BIG = 100;
	public const int DAMAGE_EXPLODE = 200;
	public const int DAMAGE_THREE = 200;
	public const int DAMAGE_GUIDED = 300;
	public const int DAMAGE_NUCLEAR = 400;
	
	public const float BALL_RANGE_EXPLODE = 7.3f;
	public const float BALL_RANGE_NUCLEAR = 12f;
	public const int EXPLOSION_DAMAGE_NORMAL = 200;
	public const int EXPLOSION_DAMAGE_NUCLEAR = 400;
	
	/// <summary>
	/// The normal ball's -1 price and experience mark values that do not apply, since Init always
	/// unlocks that ball.
	/// </summary>
	public const int PRICE_NORMAL = -1;
	public const int PRICE_ICE = 200;
	public const int PRICE_BIG = 200;
	public const int PRICE_EXPLODE = 300;
	public const int PRICE_THREE = 300;
	public const int PRICE_GUIDED = 400;
	public const int PRICE_NUCLEAR = 600;
	
	public const int EXPERIENCE_NORMAL = -1;
	public const int EXPERIENCE_ICE = 100;
	public const int EXPERIENCE_BIG = 200;
	public const int EXPERIENCE_EXPLODE = 400;
	public const int EXPERIENCE_THREE = 400;
	public const int EXPERIENCE_GUIDED = 500;
	public const int EXPERIENCE_NUCLEAR = 1000;
	
	/// <summary>
	/// Each text is "title,description", split on the comma by GetTitleBall and GetDescriptionBall.
	/// </summary>
	public const string TEXT_NORMAL = "NORMAL,Description";
	public const string TEXT_ICE = "ICE,Description";
	public const string TEXT_BIG = "BIG,Description";
	public const string TEXT_EXPLODE = "BOMB,Description";
	public const string TEXT_THREE = "THREE,Description";
	public const string TEXT_GUIDED = "GUIDED,Description";
	public const string TEXT_NUCLEAR = "NUCLEAR,Description";
	
	/// <summary>
	/// Store ids matched by PurchasePremium to find the ball index a purchase credits.
	/// </summary>
	public const string SKU_ICE = "ball.ice";
	public const string SKU_BIG = "ball.big";
	public const string SKU_EXPLODE = "ball.explosion";
	public const string SKU_GUIDED = "ball.guided";
	public const string SKU_THREE = "ball.three";
	public const string SKU_NUCLEAR = "ball.nuclear";
	
	// Singleton instance.
	private static BallManager _instance;
	
	// Singleton
	private BallManager() {}
	
	// VARIABLE
	bool[] m_initUnlockedBalls = null;
	
	// Balls
	bool[] m_unlockedBalls;
	int[] m_experienceBalls;	// Experience necessary for Unlocked des the ball
	int[] m_initAmountBalls = null;	// Save initial the amount balls before of playing
	int[] m_amountBalls;		// Quantity of ball acquired
	int[] m_priceBalls;			// Money for Unlocked ball
	int[] m_damageBalls;	    // Damage ball
	string[] m_textBalls;	    // Name and Description Ball
	string[] m_skuBalls;	    // Store product id of the ball
	
	// Store whether the player has seen the tutorials.
	bool m_tutorialBasic = true;
	/// <summary>
	/// These flags start true and are cleared by the first call of the matching Tutorial method, so
	/// later calls in this instance return false without reading PlayerPrefs.
	/// </summary>
	bool m_tutorialSurvivor = true;
	bool m_tutorialShop = true;
	bool m_tutorialBallExtra = true;
	bool m_tutorialBallGuided = true;
	
	/// <summary>
	/// Reuses an existing BallManager in the scene if there is one; otherwise it creates a
	/// container object carrying a new one.
	/// </summary>
	public static BallManager Instance {
		get
		{ 
			if(!_instance)
			{
				_instance = FindObjectOfType( typeof ( BallManager ) ) as BallManager;
				if(!_instance)
				{
					GameObject container = new GameObject();
					container.name = "BallManagerContainer";
					_instance = container.AddComponent( typeof ( BallManager ) ) as BallManager;

				}
			}
			
			return _instance;
		}
	}
	
	public bool[] UnlockedBalls {
		get 
		{
			return m_unlockedBalls;
		}
		set 
		{
			m_unlockedBalls = value;
		}
	}
	
	public int[] ExperienceBalls {
		get 
		{
			return m_experienceBalls;
		}
		set 
		{
			m_experienceBalls = value;
		}
	}
	
	public int[] AmountBalls {
		get 
		{
			return m_amountBalls;
		}
		set 
		{
			m_amountBalls = value;
		}
	}
	
	public int[] PriceBalls {
		get 
		{
			return m_priceBalls;
		}
		set 
		{
			m_priceBalls = value;
		}
	}
	
	public int[] DamageBalls {
		get 
		{
			return m_damageBalls;
		}
		set 
		{
			m_damageBalls = value;
		}
	}
	
	public string[] TextBalls {
		get 
		{
			return m_textBalls;
		}
		set 
		{
			m_textBalls = value;
		}
	}
	
	public string[] SkuBalls {
		get 
		{
			return m_skuBalls;
		}
		set 
		{
			m_skuBalls = value;
		}
	}
	
	// Initialize saved data
	public void LoadBasic()
	{
		// Load saved progress.
		Global.Level = PlayerPrefs.GetInt("level", 0);
		Global.Money = PlayerPrefs.GetInt("money", 0);
		Global.Experience = PlayerPrefs.GetInt("experience", 0);
		// "null" is the default for a missing id, so a first run is detected by that string.
		Global.UserID = PlayerPrefs.GetString("userid", "null");
		
		if(Global.UserID=="null")
		{
			// A new id is two random positive integers joined by a dash, stored at once so it
			// persists.
			Global.UserID = UnityEngine.Random.Range(1,int.MaxValue) + "-" + UnityEngine.Random.Range(1,int.MaxValue);
			PlayerPrefs.SetString("userid",Global.UserID);
		}
		
		
		// Advertising space is reset to 0 on every load.
		Global.AdvertisingSpace = 0;
	}
	
	// Initialize
	public void Init()
	{
		// Load saved progress.
		LoadBasic();
		
		// Initialize Balls
		
		// Reads how many balls unlocked
		UnlockedBalls = new bool[TOTAL_NUMBER_BALLS];
		// Saved unlocks are stored as 1 or 0; a missing key reads 0, which means locked.
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			int value = PlayerPrefs.GetInt("unlockball"+i, 0);
			UnlockedBalls[i] = (value == 1) ? true : false;
		}
		
		// The normal ball is always unlocked
		UnlockedBalls[BALL_NORMAL] = true;
		
		// Experience
		ExperienceBalls = new int[TOTAL_NUMBER_BALLS];
		// Experience, damage, price, text and store id are constants rebuilt on every Init, not
		// loaded from storage.
		ExperienceBalls[BALL_NORMAL] = EXPERIENCE_NORMAL;
		ExperienceBalls[BALL_ICE] = EXPERIENCE_ICE;
		ExperienceBalls[BALL_BIG] = EXPERIENCE_BIG;
		ExperienceBalls[BALL_EXPLODE] = EXPERIENCE_EXPLODE;
		ExperienceBalls[BALL_THREE] = EXPERIENCE_THREE;
		ExperienceBalls[BALL_GUIDED] = EXPERIENCE_GUIDED;
		ExperienceBalls[BALL_NUCLEAR] = EXPERIENCE_NUCLEAR;
		
		// Damage
		DamageBalls = new int[TOTAL_NUMBER_BALLS];
		DamageBalls[BALL_NORMAL] = DAMAGE_NORMAL;
		DamageBalls[BALL_ICE] = DAMAGE_ICE;
		DamageBalls[BALL_BIG] = DAMAGE_BIG;
		DamageBalls[BALL_EXPLODE] = DAMAGE_EXPLODE;
		DamageBalls[BALL_THREE] = DAMAGE_THREE;
		DamageBalls[BALL_GUIDED] = DAMAGE_GUIDED;
		DamageBalls[BALL_NUCLEAR] = DAMAGE_NUCLEAR;
		
		// Reads how many balls acquired
		AmountBalls = new int[TOTAL_NUMBER_BALLS];
		// Missing amounts read as 0.
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			AmountBalls[i] = PlayerPrefs.GetInt("amountball"+i, 0);
		}
		
		// Price
		PriceBalls = new int[TOTAL_NUMBER_BALLS];
		PriceBalls[BALL_NORMAL] = PRICE_NORMAL;
		PriceBalls[BALL_ICE] = PRICE_ICE;
		PriceBalls[BALL_BIG] = PRICE_BIG;
		PriceBalls[BALL_EXPLODE] = PRICE_EXPLODE;
		PriceBalls[BALL_THREE] = PRICE_THREE;
		PriceBalls[BALL_GUIDED] = PRICE_GUIDED;
		PriceBalls[BALL_NUCLEAR] = PRICE_NUCLEAR;
		
		// Text
		TextBalls = new string[TOTAL_NUMBER_BALLS];
		TextBalls[BALL_NORMAL] = TEXT_NORMAL;
		TextBalls[BALL_ICE] = TEXT_ICE;
		TextBalls[BALL_BIG] = TEXT_BIG;
		TextBalls[BALL_EXPLODE] = TEXT_EXPLODE;
		TextBalls[BALL_THREE] = TEXT_THREE;
		TextBalls[BALL_GUIDED] = TEXT_GUIDED;
		TextBalls[BALL_NUCLEAR] = TEXT_NUCLEAR;
		
		// sku
		SkuBalls = new string[TOTAL_NUMBER_BALLS];
		// The normal ball has no real store id; PurchasePremium rejects index 0 anyway.
		SkuBalls[BALL_NORMAL] = "null";
		SkuBalls[BALL_ICE] = SKU_ICE;
		SkuBalls[BALL_BIG] = SKU_BIG;
		SkuBalls[BALL_EXPLODE] = SKU_EXPLODE;
		SkuBalls[BALL_THREE] = SKU_THREE;
		SkuBalls[BALL_GUIDED] = SKU_GUIDED;
		SkuBalls[BALL_NUCLEAR] = SKU_NUCLEAR;
	}
	
	// Destroy
	public void Destroy()
	{
		// Clears the static reference so the next Instance access finds or creates a fresh
		// manager.
		GameObject.DestroyObject(_instance.gameObject);
		_instance = null;
	}
	
	// BackUpLevelValues
	public void BackUpLevelValues()
	{
		// Save the initial resources of the level
		Global.InitMoney = Global.Money;
		// The snapshot arrays are allocated once and overwritten in place on later backups.
		if(m_initAmountBalls==null)
		{
			m_initAmountBalls = new int[TOTAL_NUMBER_BALLS];
		}
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			m_initAmountBalls[i] = m_amountBalls[i];
		}
		Global.InitExperience = Global.Experience;
		
		// Save the initial resources of the level
		if(m_initUnlockedBalls==null)
		{
			m_initUnlockedBalls = new bool[TOTAL_NUMBER_BALLS];
		}
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			m_initUnlockedBalls[i] = m_unlockedBalls[i];
		}
	}
	
	public void EmptyBalls()
	{
		// Zeroes only the in-memory counts; storage changes when Save next runs.
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			m_amountBalls[i] = 0;
		}
	}
	
	// ResetLevelValues
	public void ResetLevelValues()
	{
		// Without a prior BackUpLevelValues there is nothing to restore, so nothing changes and
		// nothing is saved.
		if(m_initAmountBalls==null || m_initUnlockedBalls==null)
		{
			return;
		}
		// Restore the initial resources of the level
		Global.Money = Global.InitMoney;
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			m_amountBalls[i] = m_initAmountBalls[i];
		}
		Global.Experience = Global.InitExperience;
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			m_unlockedBalls[i] = m_initUnlockedBalls[i];
		}
		// The restored values are written at once, so the rollback also persists.
		Save();
	}
	
	public string GetTitleBall(int _ball)
	{
		// For TEXT_EXPLODE the title is "BOMB"; GetDescriptionBall returns the part after the
		// comma.
		string[] parts = m_textBalls[_ball].Split(new char[]{','});
		return parts[0];
	}
	
	public string GetDescriptionBall(int _ball)
	{
		string[] parts = m_textBalls[_ball].Split(new char[]{','});
		return parts[1];
	}
	
	// Delete all data saved
	public void Delete()
	{
		// Opción premium
		int premium = PlayerPrefs.GetInt("premium", -1);
		
		// Opción id
		string userid = PlayerPrefs.GetString("userid", "null");
		
		// Delete
		PlayerPrefs.DeleteAll();
		
		// Level
		Global.Level = Global.LEVEL_TUTORIAL;
		// PlayerPrefs.DeleteAll erases every key, so premium and userid are read first and written
		// back after the wipe, and in-memory progress returns to the tutorial level with no money
		// or experience.
		Global.Money = 0;
		Global.Experience = 0;
		
		// Opción premium
		PlayerPrefs.SetInt("premium", premium);
		
		// Opción id
		PlayerPrefs.SetString("userid", userid);
	}
	
	// Save Progress
	public void Save()
	{
		// Level progress
		PlayerPrefs.SetInt("level", Global.Level);
		// Writes only level, money, experience, user id, unlocks and amounts; tutorial flags and
		// premium are written where they change.
		PlayerPrefs.SetInt("money", Global.Money);
		PlayerPrefs.SetInt("experience", Global.Experience);
		PlayerPrefs.SetString("userid", Global.UserID);

		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			// Unlocks are stored as 1 or 0, matching how Init reads them.
			PlayerPrefs.SetInt("unlockball"+i, UnlockedBalls[i] ? 1 : 0);
		}
		
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			PlayerPrefs.SetInt("amountball"+i, AmountBalls[i]);
		}
	}
	
	#region TUTORIALS
	public bool TutorialBasic()
	{
		// The key is marked seen before returning, so the tutorial is offered once across all
		// sessions: true only when the key was absent.
		if(m_tutorialBasic)
		{
			// Get the saved value for the tutorial.
			int show = PlayerPrefs.GetInt("tutorialBasic", -1);
			
			// Don't show the tutorial if it's been seen before.
			PlayerPrefs.SetInt("tutorialBasic", 1);
			m_tutorialBasic = false;
			
			return show == -1;
		}
		else
		{
			return false;
		}
	}

	public bool TutorialSurvivor()
	{
		// Same one-time pattern as TutorialBasic, with the "tutorialSurvivor" key.
		if(m_tutorialSurvivor)
		{
			// Get the saved value for the tutorial.
			int show = PlayerPrefs.GetInt("tutorialSurvivor", -1);
			
			// Don't show the tutorial if it's been seen before.
			PlayerPrefs.SetInt("tutorialSurvivor", 1);
			m_tutorialSurvivor = false;
			
			return show == -1;
		}
		else
		{
			return false;
		}
	}

	public bool TutorialShop()
	{
		// Same one-time pattern, with the "tutorialShop" key.
		if(m_tutorialShop)
		{
			// Get the saved value for the tutorial.
			int show = PlayerPrefs.GetInt("tutorialShop", -1);
			
			// Don't show the tutorial if it's been seen before.
			PlayerPrefs.SetInt("tutorialShop", 1);
			m_tutorialShop = false;
			
			return show == -1;
		}
		else
		{
			return false;
		}
	}
	
	public bool TutorialBallExtra()
	{
		// Same one-time pattern, with the "tutorialBallExtra" key.
		if(m_tutorialBallExtra)
		{
			// Get the saved value for the tutorial.
			int show = PlayerPrefs.GetInt("tutorialBallExtra", -1);
			
			// Don't show the tutorial if it's been seen before.
			PlayerPrefs.SetInt("tutorialBallExtra", 1);
			m_tutorialBallExtra = false;
			
			return show == -1;
		}
		else
		{
			return false;
		}
	}
	
	public bool TutorialBallGuided()
	{
		// Same one-time pattern, with the "tutorialBallGuided" key.
		if(m_tutorialBallGuided)
		{
			// Get the saved value for the tutorial.
			int show = PlayerPrefs.GetInt("tutorialBallGuided", -1);
			
			// Don't show the tutorial if it's been seen before.
			PlayerPrefs.SetInt("tutorialBallGuided", 1);
			m_tutorialBallGuided = false;
			
			return show == -1;
		}
		else
		{
			return false;
		}
	}

	#endregion
	
	public int TotalBallsAvailable ()
	{
		// Counts ball kinds with any stock, not the balls themselves: amounts 5, 0 and 2 give 2.
		int total = 0;
		for (int i = 0; i < TOTAL_NUMBER_BALLS; i++) {
			if(m_amountBalls[i] > 0)
			{
				total++;
			}
		}
		
		return total;
	}
	
	#region PAY
	public bool PurchasePremium(string _sku)
	{
		// The store id is mapped back to a ball index; index 0 and indexes past the amount array
		// are rejected with false.
		int index = Global.GetIndex(m_skuBalls, _sku);
		
		if(index>0 && index<AmountBalls.Length)
		{
			// The premium flag is written to PlayerPrefs at once, but the three gifted balls are
			// only in memory until Save runs.
			PlayerPrefs.SetInt("premium", 1);
			
			// Remove advertising space
			Global.AdvertisingSpace = 0;
			
			// Gift of 3 balls
			AmountBalls[index] = AmountBalls[index] + 3;
			return true;
		}
		return false;
	}
	#endregion
}
