/*
 * Draws the in-game heads-up display with Unity's immediate-mode GUI: sound and pause buttons, a
 * rotating radar with dots for enemies, survivors and mines, the money counter, the faced zombie's
 * portrait and hearts, a turn arrow, strike banners, prize slots and dialogs. The game pushes
 * events in through CreateEnemy/CreateSurvivor/CreateMine, AddEnemyKnocked, ReportFinalScore,
 * AddSurvivor and the Dialog* methods, and OnGUI renders the resulting state every GUI pass. A
 * shot is tracked by its initial angle: hits add to a counter until ReportFinalScore for that same
 * angle turns the count into a result message, banner, extra money and, in survival mode, a prize.
 * Finger events from WorldEngine are forwarded to the ball slots and to any active prize slots.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class cInterface : StateManager
{
	/// <summary>
	/// Passed to ChangeState when the constructor runs and again on each scored shot.
	/// </summary>
	public const int STATE_NULL = -1;
	
	public const int PORTRAIT_ZOMBIE_WIDTH = 246;
	public const int PORTRAIT_ZOMBIE_HEIGHT = 274;
	public const int FACE_ZOMBIE_X = 32;
	public const int FACE_ZOMBIE_Y = 28;
	public const int FACE_ZOMBIE_WIDTH = 182;
	public const int FACE_ZOMBIE_HEIGHT = 182;
	public const int HEARTS_ZOMBIE_X = 29;
	public const int HEARTS_ZOMBIE_Y = 226;

	public GUISkin m_skinEmpty;
	public GUISkin m_skinGame;

	//Characters
	public Texture2D m_panelZombie;
	private int m_PORTRAIT_ZOMBIE_WIDTH = 246;
	private int m_PORTRAIT_ZOMBIE_HEIGHT = 274;
	private int m_FACE_ZOMBIE_X = 32;
	private int m_FACE_ZOMBIE_Y = 28;
	private int m_FACE_ZOMBIE_WIDTH = 182;
	private int m_FACE_ZOMBIE_HEIGHT = 182;
	private int m_HEARTS_ZOMBIE_X = 29;
	private int m_HEARTS_ZOMBIE_Y = 226;
	
	public Texture2D m_black;
	
	public Texture2D m_green;
	
	//Slots
	private Slots m_slotsBalls;
	public Texture2D m_selectedBall;
	public Texture2D m_heart;
	
	public Texture2D m_soundOn;
	public Texture2D m_soundOff;
	
	//Scanner
	public Texture2D m_radar;
	public Texture2D m_radar_effect;
	public Texture2D m_arrowLeft;
	public Texture2D m_arrowRight;
	public Texture2D m_arrowUp;
	public Texture2D m_arrowDown;
	public GameObject m_dotEnemyRadar;
	public GameObject m_dotSurvivorRadar;	
	public GameObject m_dotMineRadar;	
	/// <summary>
	/// One radar dot object per tracked enemy; RenderRadar drops a dot once its enemy reference
	/// reads as null.
	/// </summary>
	private List<GameObject> m_enemies;
	private List<GameObject> m_survivors;
	private List<GameObject> m_mines;
	
	public Texture2D m_pause;

	public Texture2D[] m_ballsTextures;
	public Texture2D[] m_zombiesTextures;
	
	//Strike
	public Texture2D m_ballEmpty;
	public Texture2D m_star;
	public Texture2D m_special;
	public GameObject m_bannerGreen;
	public GameObject m_bannerRed;
	public GameObject m_bannerMorado;
	public GameObject m_bannerBlack;
	/// <summary>
	/// Banner sprite picked lazily in RenderStrike from m_bannerType, and cleared when the result
	/// display time runs out so the next result picks its own colour.
	/// </summary>
	private FrameSprite m_banner;
	private SlotsPrize m_slotsPrize;
	
	//Dialog
	private Dialog m_dialog;
	
	/// <summary>
	/// Signed angle in degrees to the closest enemy, computed in RenderArrow: positive means turn
	/// right, negative means turn left.
	/// </summary>
	private float m_distanceTarget;
	
	//General
	private int m_sizeAreaInfo;
	private int m_sizeRadar;
	
	private float m_angleRotationRadar;
	private float m_timeAcumRotationRadar;
	
	private int m_knockedEnemies;
	private int m_lastKnockedEnemies;
	private int m_totalEnemies;
	
	private int m_moneyEnemy;
	
	/// <summary>
	/// Seconds left to show the result banner; while above zero it also hides the enemy face and
	/// holds back the prize slots.
	/// </summary>
	private float m_timeShowSpecial;
	
	private float m_resultScore;
	private string m_resultMessage;
	/// <summary>
	/// 0 green, 1 red, 2 purple, 3 black; -1 is set for non-strike results and falls to the green
	/// default.
	/// </summary>
	private int m_bannerType;
	
	/// <summary>
	/// -1 means no shot is being tracked; otherwise the initial angle of the shot whose hits are
	/// being counted.
	/// </summary>
	private float m_initialAngle = -1;
	
	/// <summary>
	/// Global.Money snapshot taken at scoring time; the displayed counter climbs from here by
	/// m_extraMoney.
	/// </summary>
	private int m_fixMoney;
	/// <summary>
	/// Length in seconds of the money count-up; 0.25, 0.5 or 1 depending on the strike size.
	/// </summary>
	private float m_timeMoneyAnim;
	private int m_extraMoney;
	
	private float m_timeAcumArrowsTutorial;
	private float m_timeAcumFingerRetarded;
	
	/// <summary>
	/// Subscribes to WorldEngine finger events and sizes the layout from the screen once, so a
	/// later resolution change is not picked up.
	/// </summary>
	public cInterface()
	{
		m_enemies = new List<GameObject>();
		m_survivors = new List<GameObject>();
		m_mines = new List<GameObject>();
		
		WorldEngine.Instance.FingerDown += new FingerDownEventHandler(OnFingerDown);
		WorldEngine.Instance.FingerMove += new FingerMoveEventHandler(OnFingerMove);
		WorldEngine.Instance.FingerUp += new FingerUpEventHandler(OnFingerUp);
		
		//Slot
		int sizeBalls = Screen.width / 6;
		int marginBallsX = 10;
		// Example at 480x800: sizeBalls = 80, spaceBalls = 240 / 15 = 16, ballY = 800 - 240 - 32 =
		// 528, so the three-ball column ends above the bottom margin.
		int spaceBalls = (3 * sizeBalls) / 15;
		int ballY = Screen.height - (3 * sizeBalls) - 2 * spaceBalls;
		m_slotsBalls = new Slots(this, marginBallsX, ballY, sizeBalls, sizeBalls,  3 * sizeBalls, spaceBalls);
		
		//Area info
		m_sizeAreaInfo = Screen.height / 8;
		// At 480 wide the radar is (int)(3.9 * 480 / 16) = 117 pixels square; m_sizeAreaInfo at
		// 800 high is 100.
		m_sizeRadar = (int)(3.9f * Screen.width / 16f);
		
		ChangeState(STATE_NULL);
	}
	
	public Slots SlotsBalls
	{
		get { return m_slotsBalls; }
	}
	
	public SlotsPrize SlotsPrize
	{
		get { return m_slotsPrize; }
	}
	
	public Dialog MyDialog
	{
		get { return m_dialog;}
	}
	
	public float DistanceTarget
	{
		get { return m_distanceTarget; }
	}
	
	void Start()
	{
		
	}
	
	/// <summary>
	/// Tears down every radar dot component; the lists themselves are not cleared here.
	/// </summary>
	public void Destroy()
	{
		for(int i = 0; i < m_enemies.Count; i++)
		{
			m_enemies[i].GetComponent<RadarEnemy>().Destroy();
		}
		for(int i = 0; i < m_survivors.Count; i++)
		{
			m_survivors[i].GetComponent<RadarSurvivor>().Destroy();
		}
		for(int i = 0; i < m_mines.Count; i++)
		{
			m_mines[i].GetComponent<RadarMine>().Destroy();
		}
	}
	
	/// <summary>
	/// Both slot sets see finger-down, but only the ball slots receive move and up.
	/// </summary>
	private void OnFingerDown(Vector2 position)
	{
		m_slotsBalls.OnFingerDown(position);
		if(m_slotsPrize != null)
			m_slotsPrize.OnFingerDown(position);
	}
	
	private void OnFingerMove(Vector2 position)
	{
		m_slotsBalls.OnFingerMove(position);
	}
	
	private void OnFingerUp(Vector2 position)
	{
		m_slotsBalls.OnFingerUp(position);
	}
	
	/// <summary>
	/// Draws two square buttons in the bottom-right corner; they always draw, but clicks only act
	/// while WorldEngine is in STATE_RUN.
	/// </summary>
	private void RenderPause()
	{
		int sizeX = Screen.width / 8;
		int marginX = 10;
		
		//Calculo de las Y
		int y = Screen.height - sizeX - marginX;
		
		// Example at 480x800: sizeX = 60, y = 730, sound button at x = 340, pause at 340 + 70 =
		// 410, ending 10 pixels from the right edge.
		int x = Screen.width - (2 * sizeX) - (2 * marginX);
		
		// An empty-label button gives the click area and the texture is drawn over it afterwards.
		if(GUI.Button(new Rect(x, y, sizeX, sizeX), string.Empty) && WorldEngine.Instance.State == WorldEngine.STATE_RUN)
		{
			Global.Sound = !Global.Sound;
			WorldEngine.Instance.UpdateStateSound();
		}
		GUI.DrawTexture(new Rect(x, y, sizeX, sizeX), Global.Sound ? m_soundOn : m_soundOff);
		
		x += sizeX + marginX;
		
		if(GUI.Button(new Rect(x, y, sizeX, sizeX), string.Empty) && WorldEngine.Instance.State == WorldEngine.STATE_RUN)
		{
			WorldEngine.Instance.PauseGame();
		}
		GUI.DrawTexture(new Rect(x, y, sizeX, sizeX), m_pause);	
	}
	
	private void RenderRadar()
	{
		int marginRadarX = 5;
		
		int radarX = Screen.width - m_sizeRadar - marginRadarX;
		int radarY = Global.AdvertisingSpace + marginRadarX;
		
		GUI.DrawTexture(new Rect(radarX, radarY, m_sizeRadar, m_sizeRadar), m_radar);
		
		// The sweep advances in steps of 10 degrees each time more than 0.2 seconds have built up,
		// so it moves in visible jumps rather than smoothly.
		m_timeAcumRotationRadar += Time.deltaTime;
		if(m_timeAcumRotationRadar > 0.2)
		{
			m_timeAcumRotationRadar = 0.0f;
			
			m_angleRotationRadar += 10;
			if(m_angleRotationRadar > 360)
			{
				m_angleRotationRadar = 0;
			}
		
		}
		
		// Rotation is centred on the radar's middle so the sweep stays inside the radar square.
		Global.RotateTexture(m_angleRotationRadar, new Vector2(radarX + m_sizeRadar/2, radarY + m_sizeRadar/2), new Vector2(m_sizeRadar, m_sizeRadar), m_radar_effect);
		
		// Dots whose tracked object is gone are destroyed and removed in the same pass;
		// RemoveAt(i--) keeps the index on the element that slides into slot i.
		for(int i = 0; i < m_enemies.Count; i++)
		{
			if(m_enemies[i].GetComponent<RadarEnemy>().Enemy != null)
				m_enemies[i].GetComponent<RadarEnemy>().Render(radarX, radarY, m_sizeRadar, m_sizeRadar);
			else
			{
				m_enemies[i].GetComponent<RadarEnemy>().Destroy();
				m_enemies.RemoveAt(i--);
			}
		}
		
		for(int i = 0; i < m_survivors.Count; i++)
		{
			if(m_survivors[i].GetComponent<RadarSurvivor>().Survivor != null)
				m_survivors[i].GetComponent<RadarSurvivor>().Render(radarX, radarY, m_sizeRadar, m_sizeRadar);
			else
			{
				m_survivors[i].GetComponent<RadarSurvivor>().Destroy();
				m_survivors.RemoveAt(i--);
			}
		}
		
		for(int i = 0; i < m_mines.Count; i++)
		{
			if(m_mines[i].GetComponent<RadarMine>().Mine != null)
				m_mines[i].GetComponent<RadarMine>().Render(radarX, radarY, m_sizeRadar, m_sizeRadar);
			else
			{
				m_mines[i].GetComponent<RadarMine>().Destroy();
				m_mines.RemoveAt(i--);
			}
		}
				
	}
	
	/// <summary>
	/// Each Dialog* method builds a dialog from WorldEngine's template, initialises it for a kind
	/// and the current level, and throws it away when Init yields no Data, so nothing shows and
	/// RenderArrow is not blocked.
	/// </summary>
	public void DialogLevel()
	{
		GameObject dialogObject = (GameObject)Instantiate(WorldEngine.Instance.dialog);
		m_dialog = dialogObject.GetComponent<Dialog>();
		
		int heightDialog = Screen.height / 7;
		
		if(Global.GameMode == Global.GAME_MODE_3_STRIKES)
		{
			m_dialog.Init(Dialog.DIALOG_LEVEL_BEGIN, Global.Level, Screen.width, heightDialog);
		}
		else
		{
			m_dialog.Init(Dialog.DIALOG_SURVIVAL, Global.Level, Screen.width, heightDialog);
		}
		
		// A null Data leaves m_dialog null, which RenderDialog and RenderArrow read as no dialog.
		if(m_dialog.Data == null)
		{
			DestroyObject(m_dialog.gameObject);
			m_dialog = null;
		}
	}
	
	public void DialogSurvivor()
	{
		GameObject dialogObject = (GameObject)Instantiate(WorldEngine.Instance.dialog);
		m_dialog = dialogObject.GetComponent<Dialog>();
		
		int heightDialog = Screen.height / 6;
		
		m_dialog.Init(Dialog.DIALOG_SURVIVOR, Global.Level, Screen.width, heightDialog);
		
		if(m_dialog.Data == null)
		{
			DestroyObject(m_dialog.gameObject);
			m_dialog = null;
		}
	}
	
	public void DialogBallExtra()
	{
		GameObject dialogObject = (GameObject)Instantiate(WorldEngine.Instance.dialog);
		m_dialog = dialogObject.GetComponent<Dialog>();
		
		int heightDialog = Screen.height / 6;
		
		m_dialog.Init(Dialog.DIALOG_BALL_EXTRA, Global.Level, Screen.width, heightDialog);
		
		if(m_dialog.Data == null)
		{
			DestroyObject(m_dialog.gameObject);
			m_dialog = null;
		}
	}
	
	public void DialogBallGuided()
	{
		GameObject dialogObject = (GameObject)Instantiate(WorldEngine.Instance.dialog);
		m_dialog = dialogObject.GetComponent<Dialog>();
		
		int heightDialog = Screen.height / 6;
		
		m_dialog.Init(Dialog.DIALOG_BALL_GUIDED, Global.Level, Screen.width, heightDialog);
		
		if(m_dialog.Data == null)
		{
			DestroyObject(m_dialog.gameObject);
			m_dialog = null;
		}
	}
	
	/// <summary>
	/// Each created dot is kept so RenderRadar can draw it and Destroy can release it.
	/// </summary>
	public void CreateEnemy(Enemy _enemy)
	{
		GameObject dotEnemy = (GameObject)Instantiate(m_dotEnemyRadar);
		dotEnemy.GetComponent<RadarEnemy>().Init(_enemy);
		
		m_enemies.Add(dotEnemy);
	}
	
	public void CreateSurvivor(Survivor _survivor)
	{
		GameObject dotSurvivor = (GameObject)Instantiate(m_dotSurvivorRadar);
		dotSurvivor.GetComponent<RadarSurvivor>().Init(_survivor);
		
		m_survivors.Add(dotSurvivor);
	}
	
	public void CreateMine(Mine _mine)
	{
		GameObject dotMine = (GameObject)Instantiate(m_dotMineRadar);
		dotMine.GetComponent<RadarMine>().Init(_mine);
		
		m_mines.Add(dotMine);
	}
	
	/// <summary>
	/// Pays the survivor reward at once; survival mode also grants one random prize.
	/// </summary>
	public void AddSurvivor(int _moneySurvivor)
	{
		Global.Money += _moneySurvivor;
		
		if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
		{
			// Range(0, 7) on ints yields 0 through 6, and each value maps to one prize: two of one
			// of the first four ball kinds, or one of the last three.
			int n = UnityEngine.Random.Range(0, 7);
			switch(n)
			{
				case 0:
					AddPrize(2,0,0,0,0,0,0);
					break;
				case 1:
					AddPrize(0,2,0,0,0,0,0);
					break;
				case 2:
					AddPrize(0,0,2,0,0,0,0);
					break;
				case 3:
					AddPrize(0,0,0,2,0,0,0);
					break;
				case 5:
					AddPrize(0,0,0,0,1,0,0);
					break;
				case 4:
					AddPrize(0,0,0,0,0,1,0);
					break;
				case 6:
					AddPrize(0,0,0,0,0,0,1);
					break;
			}
		}
	}
	
	public void ResetEnemyKnocked()
	{
		m_knockedEnemies = 0;
	}
	
	/// <summary>
	/// Counts a hit only when no shot is tracked yet or the hit carries the tracked shot's angle,
	/// so hits from another shot are ignored.
	/// </summary>
	public void AddEnemyKnocked(int _moneyEnemy, float _initialAngle, int _life)
	{
		if(m_initialAngle == -1 || m_initialAngle == _initialAngle)
		{
			m_initialAngle = _initialAngle;
		
			m_knockedEnemies++;
			// The strike sound plays on the first hit of a shot only.
			if(m_knockedEnemies == 1)
				WorldEngine.Instance.PlaySoundFxStrike();
			
			// Kill money is paid only when the enemy's life is gone; a hit that leaves life above
			// zero still counts toward the strike.
			if(_life <= 0)
			{
				Global.Money += _moneyEnemy;
			}		
		}
	}
	
	/// <summary>
	/// Closes out the tracked shot: a report with another angle is ignored, and a report for a shot
	/// with no hits only resets the tracking.
	/// </summary>
	public void ReportFinalScore(int _totalEnemies, int _moneyEnemy, float _initialAngle)
	{
		
		if(m_initialAngle != _initialAngle)
		{
			return;
		}
		
		m_initialAngle = -1;
		
		// Everything below runs only when the shot hit something.
		if(m_knockedEnemies != 0)
		{
			m_bannerType = -1;
			
			m_timeShowSpecial = 2.5f;
		
			m_totalEnemies = _totalEnemies;
			m_moneyEnemy = _moneyEnemy;
			
			m_fixMoney = Global.Money;
			m_timeMoneyAnim = 0;
			
			m_extraMoney = 0;
			// Ratio of hits to enemies, e.g. 8 of 10 gives 0.8 and shows GREAT; only a full clear
			// reaches the strike branches.
			m_resultScore = (float)m_knockedEnemies / (float)m_totalEnemies;
			m_lastKnockedEnemies = m_knockedEnemies;
			m_knockedEnemies = 0;
			
			m_initialAngle = -1;
			
			ChangeState(STATE_NULL);
			
			// Full clears are graded by enemy count: 20+ ultra with 4x extra, 15+ mega with 3x,
			// 10+ strike with 2x, 6+ mini and below 6 micro with 1x. Global.Strikes only counts
			// the top three.
			if(m_resultScore >= 1)
			{
				if(m_totalEnemies >= 20)
				{
					m_resultMessage = "ULTRA STRIKE X5";
					m_extraMoney = _moneyEnemy * 4;
					m_timeMoneyAnim = 1;
					
					Global.Strikes++;
					
					m_bannerType = 3;
					
					WorldEngine.Instance.PlaySoundFxPrize_UltraStrike();
					
					if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
					{
						// Range(0, 100) > 40 holds for 41 through 99, so the first prize set is
						// given 59 times in 100.
						if(UnityEngine.Random.Range(0, 100) > 40)
						{
							AddPrize(3,0,2,2,1,1,1);
						}
						else
						{
							AddPrize(4,0,3,2,2,1,1);
						}
					}
				}
				else if(m_totalEnemies >= 15)
				{
					m_resultMessage = "MEGA STRIKE X4";
					m_extraMoney = _moneyEnemy * 3;
					m_timeMoneyAnim = 1;
					
					Global.Strikes++;
					
					m_bannerType = 2;
					
					WorldEngine.Instance.PlaySoundFxPrize_MegaStrike();
					
					if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
					{
						if(UnityEngine.Random.Range(0, 100) > 40)
						{
							AddPrize(2,0,1,1,1,1,1);
						}
						else
						{
							AddPrize(3,0,2,2,2,1,1);
						}
					}
				}
				else if(m_totalEnemies >= 10)
				{
					m_resultMessage = "STRIKE X3";
					m_extraMoney = _moneyEnemy * 2;
					m_timeMoneyAnim = 0.5f;
					
					Global.Strikes++;
					
					m_bannerType = 1;
					
					WorldEngine.Instance.PlaySoundFxPrize_Strike();
					
					if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
					{
						if(UnityEngine.Random.Range(0, 100) > 40)
						{
							AddPrize(2,0,1,1,1,1,0);
						}
						else
						{
							AddPrize(3,0,2,2,2,1,0);
						}
					}
				}
				else if(m_totalEnemies >= 6)
				{
					m_resultMessage = "MINI STRIKE X2";
					m_extraMoney = _moneyEnemy * 1;
					m_timeMoneyAnim = 0.5f;
					
					m_bannerType = 0;
					
					WorldEngine.Instance.PlaySoundFxPrize_MiniStrike();
					
					if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
					{
						AddPrize(2,0,1,1,1,0,0);
					}
				}
				else
				{
					m_resultMessage = "MICRO STRIKE X1";
					m_bannerType = 0;
					
					m_extraMoney = _moneyEnemy * 1;
					m_timeMoneyAnim = 0.25f;
					
					if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
					{
						AddPrize(1,0,1,0,0,0,0);
					}
				}
			}
			else if(m_resultScore >= 0.8)
			{
				// Scores below 0.5 get a null message, so the timer still runs but no banner is
				// drawn.
				m_resultMessage = "GREAT";
				
				if(Global.GameMode == Global.GAME_MODE_SURVIVAL)
				{
					AddPrize(1,0,0,0,0,0,0);
				}
			}
			else if(m_resultScore >= 0.5)
			{
				m_resultMessage = "GOOD";
				
			}
			else if(m_resultScore >= 0.3)
			{
				m_resultMessage = null;
				
			}
			else if(m_resultScore >= 0.0)
			{
				m_resultMessage = null;
				
			}
			
		}
	}
	
	/// <summary>
	/// Shows either the settled money or, after a strike, a count-up toward it, and the enemy face
	/// when no shot or banner is active.
	/// </summary>
	private void RenderScore()
	{
		int marginScoreY = Global.AdvertisingSpace + 10;
		
		// The face is hidden while hits are being counted and while a banner is showing.
		if(m_timeShowSpecial <= 0 && m_knockedEnemies <= 0)
		{
			RenderFaceEnemy(10, marginScoreY);
		}
		
		if(m_extraMoney <= 0)
		{
			FontsBitmaps.TexturedGUILabel(new Rect(m_sizeAreaInfo, marginScoreY, Screen.width - m_sizeAreaInfo - m_sizeRadar, 10), Global.Money+"$", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
		}
		else
		{
			// Linear count-up: with m_fixMoney 100, m_extraMoney 40, m_timeMoneyAnim 0.5 and
			// m_timeAcum 0.25 the label reads 120$.
			int normalMoney = (int)(m_fixMoney + m_extraMoney * (m_timeAcum / m_timeMoneyAnim));
			FontsBitmaps.TexturedGUILabel(new Rect(m_sizeAreaInfo, marginScoreY, Screen.width - m_sizeAreaInfo - m_sizeRadar, 10), normalMoney+"$", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			
			m_timeAcum += Time.deltaTime;
			// The extra money is added to Global.Money only once the animation has run its full
			// length.
			if(m_timeAcum > m_timeMoneyAnim)
			{
				Global.Money += m_extraMoney;
				m_extraMoney = 0;
				m_timeMoneyAnim = 0;
			}
		}
	}
	
	
	/// <summary>
	/// Draws the running hit count on a star while a shot is live, then the result banner for as
	/// long as m_timeShowSpecial lasts.
	/// </summary>
	private void RenderStrike()
	{
		int posStrikeY = Global.AdvertisingSpace + m_sizeRadar + Screen.height / 20;
		
		if(m_knockedEnemies > 0)
		{
			int heightStrike = Screen.width / 4;
			
			Rect rectStrike = new Rect(10, posStrikeY, heightStrike, heightStrike);
			GUI.DrawTexture(rectStrike, m_star);
			
			Rect rectStrikeText = new Rect(rectStrike.x, rectStrike.y + 10 + (heightStrike - WorldEngine.Instance.HeightText)/2, heightStrike, heightStrike);
			
			FontsBitmaps.TexturedGUILabel(rectStrikeText, "X" + m_knockedEnemies, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
		}
		
		
		if(m_timeShowSpecial > 0)
		{
			m_timeShowSpecial -= Time.deltaTime;
			
			if(m_resultMessage != null)
			{
				int sizeXBanner = (9 * Screen.width) / 10;
				int sizeYBanner = Screen.height / 7;
				Rect rectBanner = new Rect((Screen.width - sizeXBanner) / 2, posStrikeY, sizeXBanner, sizeYBanner);
				
				// The banner is fetched and restarted once per result, not every frame, so its
				// animation can play through.
				if(m_banner == null)
				{
					// Any m_bannerType outside 0 to 3, such as the -1 set for non-strike results,
					// takes the green banner.
					switch(m_bannerType)
					{
						case 0:
							m_banner = m_bannerGreen.GetComponent("FrameSprite") as FrameSprite;
							break;
						case 1:
							m_banner = m_bannerRed.GetComponent("FrameSprite") as FrameSprite;
							break;
						case 2:
							m_banner = m_bannerMorado.GetComponent("FrameSprite") as FrameSprite;
							break;
						case 3:
							m_banner = m_bannerBlack.GetComponent("FrameSprite") as FrameSprite;
							break;
						default:
							m_banner = m_bannerGreen.GetComponent("FrameSprite") as FrameSprite;
							break;
					}
					m_banner.InitAnimation();
					m_banner.ChangeAnimation(0, true, FrameSprite.ALIGN_TOP_LEFT, sizeXBanner, sizeYBanner);
				}
				m_banner.Render(rectBanner.x, rectBanner.y);
				
				Rect rectBannerText = new Rect(rectBanner.x, rectBanner.y + (sizeYBanner - WorldEngine.Instance.HeightText)/2, sizeXBanner, sizeYBanner);
				
				FontsBitmaps.TexturedGUILabel(rectBannerText, m_resultMessage, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			}		
		}
		else
		{
			// Clearing here makes the next result choose its banner again.
			m_banner = null;
		}
	}
	
	/// <summary>
	/// Replaces any prize slots still pending; centred, at 480x800 it is 120 square at (180, 240).
	/// </summary>
	private void AddPrize(int _ballNormal, int _ballIce, int _ballBig, int _ballExplode, int _ballGuided, int _ballThree, int _ballNuclear)
	{
		int sizeSlotPrize = Screen.width / 4;
		m_slotsPrize = new SlotsPrize(this, (Screen.width - sizeSlotPrize) / 2, 3 * (Screen.height / 10), sizeSlotPrize, sizeSlotPrize, sizeSlotPrize,
		_ballNormal, _ballIce, _ballBig, _ballExplode, _ballGuided, _ballThree, _ballNuclear);
	}
	
	private void RenderPrize()
	{
		// Prize slots wait until the banner time has run out, then stay until they report they are
		// done.
		if(m_timeShowSpecial <= 0 && m_slotsPrize != null)
		{
			m_slotsPrize.DrawSlotsPrize();
		
			if(m_slotsPrize.HasFinished())
			{
				m_slotsPrize = null;
			}
			
		}
	}
	
	/// <summary>
	/// The dialog renders each pass until it reports it is finished, then both its object and
	/// component are destroyed.
	/// </summary>
	private void RenderDialog()
	{
		if(m_dialog != null)
		{
			
			m_dialog.Render();
			
			if(m_dialog.HasFinished())
			{
				DestroyObject(m_dialog.gameObject);
				m_dialog.Destroy();
				m_dialog = null;
			}
		}
	}
	
	/// <summary>
	/// Blinking tutorial arrows: shown for the first half of each one-second cycle, with either
	/// arrow turning the player by m_distanceTarget.
	/// </summary>
	public void RenderArrowsTutorial()
	{	
		GUI.skin = m_skinEmpty;
		
		float sizeX = Screen.width / 10;
		float sizeY = Screen.height / 3;
		
		m_timeAcumArrowsTutorial += Time.deltaTime;
		if(m_timeAcumArrowsTutorial > 1)
		{
			m_timeAcumArrowsTutorial = 0;
		}
		
		if(m_timeAcumArrowsTutorial > 0 && m_timeAcumArrowsTutorial < 0.5)
		{			
			Rect rectLeft = new Rect(5, Screen.height / 4 , sizeX, sizeY);
			if(GUI.Button(rectLeft, string.Empty))
			{
				WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTarget(m_distanceTarget);
			}
			GUI.DrawTexture(rectLeft, m_arrowLeft);
		
			Rect rectRight = new Rect(Screen.width - 5 - sizeX, Screen.height / 4, sizeX, sizeY);
			if(GUI.Button(rectRight, string.Empty))
			{
				WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTarget(m_distanceTarget);
			}
			GUI.DrawTexture(rectRight, m_arrowRight);
		}
	}
	
	/// <summary>
	/// Points an arrow toward the closest enemy when it is more than 10 degrees off, and is skipped
	/// while a dialog is open.
	/// </summary>
	private void RenderArrow()
	{
		if(m_dialog != null)
			return;
		
		// -1 means no enemy; the angle is given in radians and converted to degrees below.
		if(WorldEngine.Instance.MyGameBoard.EnemyManager.ClosestAngleEnemies != -1)
		{
			float closestAngle = WorldEngine.Instance.MyGameBoard.EnemyManager.ClosestAngleEnemies * Mathf.Rad2Deg;
			float myAngle = WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle;
			
			// Shortest angular gap, from 0 to 180: myAngle 350 and closestAngle 20 give 180 - |330
			// - 180| = 30.
			float difAngle = 180 - (Mathf.Abs(Mathf.Abs(myAngle - closestAngle) - 180));
			int dirAngle = 0;
			
			float angleRightMargin = WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle + (difAngle);
			float angleLeftMargin  = WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle - (difAngle);
			
			// Turning right by the gap lands on the target when the wrapped result is within 5
			// degrees; in the example 380 % 360 = 20 matches, so the right arrow shows and
			// m_distanceTarget is +30. Otherwise the turn is taken as left.
			if(Mathf.Abs((angleRightMargin % 360) - closestAngle) < 5)
			{
				dirAngle = 1;
				m_distanceTarget = difAngle;
			}
			else
			{
				dirAngle = -1;
				m_distanceTarget = -difAngle;
			}
				
			
			float sizeX = Screen.width / 10;
			float sizeY = Screen.height / 3;
			
			if(difAngle > 10 && dirAngle != 0)
			{
				GUI.skin = m_skinEmpty;
				
				if(dirAngle < 0)
				{
					Rect rectLeft = new Rect(5, Screen.height / 4 , sizeX, sizeY);
					if(GUI.Button(rectLeft, string.Empty))
					{
						WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTarget(m_distanceTarget);
					}
					GUI.DrawTexture(rectLeft, m_arrowLeft);
					
					if(Global.Level == Global.LEVEL_TUTORIAL)
					{
						int size = Screen.height / 6;
						// Tutorial finger pulses: h/6 for the first half second, h/5.5 for the
						// next, then the cycle restarts.
						m_timeAcumFingerRetarded += Time.deltaTime;
						if(m_timeAcumFingerRetarded > 0.5)
						{
							size = (int)(Screen.height / 5.5f);
							if(m_timeAcumFingerRetarded > 1)
							{
								m_timeAcumFingerRetarded = 0;
							}
						}
						
						// The finger image is offset from the button centre by fractions of its
						// own size so it sits over the arrow.
						Rect rectFinger = new Rect(rectLeft.x + (rectLeft.width / 2) - (3.5f * size / 10), rectLeft.y + (rectLeft.height / 2) - (3 * size / 10), size, size);
						GUI.DrawTexture(rectFinger, WorldEngine.Instance.m_pressArrowLeft);
					}
					
					
				}
				else
				{
					Rect rectRight = new Rect(Screen.width - 5 - sizeX, Screen.height / 4, sizeX, sizeY);
					if(GUI.Button(rectRight, string.Empty))
					{
						WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTarget(m_distanceTarget);
					}
					GUI.DrawTexture(rectRight, m_arrowRight);
					
					if(Global.Level == Global.LEVEL_TUTORIAL)
					{
						int size = Screen.height / 6;
						m_timeAcumFingerRetarded += Time.deltaTime;
						if(m_timeAcumFingerRetarded > 0.5)
						{
							size = (int)(Screen.height / 5.5f);
							if(m_timeAcumFingerRetarded > 1)
							{
								m_timeAcumFingerRetarded = 0;
							}
						}
						
						Rect rectFinger = new Rect(rectRight.x + (rectRight.width / 2) - (6.5f * size / 10), rectRight.y + (rectRight.height / 2) - (3 * size / 10), size, size);
						GUI.DrawTexture(rectFinger, WorldEngine.Instance.m_pressArrowRight);
					}
					
				}
			}
		}
	}
	
	/// <summary>
	/// Draws the faced enemy's portrait with its hearts below, plus a waves-left label in
	/// three-strikes mode.
	/// </summary>
	private void RenderFaceEnemy(int _xIni, int _yIni)
	{
		int y = _yIni;
		// In three-strikes mode the label takes the top line and the portrait moves down by the
		// tiny text height.
		if(Global.GameMode == Global.GAME_MODE_3_STRIKES)
		{
			Rect rectWaves = new Rect(_xIni, _yIni, Screen.width, WorldEngine.Instance.HeightTextMicro);		
			FontsBitmaps.TexturedGUILabel(rectWaves, "WAVES LEFT " + GameLevelManager.Instance.Zombies.Count, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextMicro, FontsBitmaps.ALIGN_LEFT);
			y = (int)(_yIni + WorldEngine.Instance.HeightTextTiny);
		}
		
		// x indexes m_zombiesTextures and y is the heart count; (0, 0) means no enemy is faced and
		// nothing is drawn.
		Vector2 infoEnemyFaced = WorldEngine.Instance.MyGameBoard.EnemyManager.GetInfoEnemyFaced();
		if(infoEnemyFaced.x != 0 || infoEnemyFaced.y != 0)
		{
			Rect faceZombie = new Rect(_xIni, y, m_sizeAreaInfo, m_sizeAreaInfo);
			
			
			GUI.DrawTexture(new Rect(faceZombie.x, faceZombie.y, faceZombie.width, faceZombie.height + faceZombie.height/5), m_panelZombie);
			// Face inset by a tenth on the left and top, 80% wide and five sixths high, inside a
			// panel drawn 20% taller than square.
			GUI.DrawTexture(new Rect(faceZombie.x + faceZombie.width/10, faceZombie.y + faceZombie.height/10, faceZombie.width - faceZombie.width/5, faceZombie.height - faceZombie.height/6), m_zombiesTextures[(int)infoEnemyFaced.x]);
			
			int size = m_sizeAreaInfo/6;
			//Lifes
			int xHearts;
			// Up to five hearts are centred under the portrait: size 16 and 3 hearts in a 100 area
			// give an offset of (int)(50 - 24) = 26.
			if(infoEnemyFaced.y <= 5)
				xHearts = _xIni + (int)((m_sizeAreaInfo/2) - ((infoEnemyFaced.y/2) * size));
			else
				xHearts = _xIni;
			
			int yHearts = y + m_sizeAreaInfo;
			int offsetYHearts = 0;
			
			// More than five hearts get a black strip behind the second row.
			if(infoEnemyFaced.y/5 > 1)
			{
				GUI.DrawTexture(new Rect(_xIni, yHearts + size, m_sizeAreaInfo, size), m_black);
			}
			
			for(int i = 0; i < infoEnemyFaced.y; i++)
			{
				// Hearts wrap every five: 7 hearts give a row of 5 and a left-aligned row of 2 one
				// heart-height lower.
				if(i % 5 == 0 && i != 0)
				{
					offsetYHearts += size;
					xHearts = _xIni;
				}
				Rect rectHeart = new Rect(xHearts, yHearts + offsetYHearts, size, size);
				GUI.DrawTexture(rectHeart, m_heart);
				xHearts += size;
			}
		}
		
	}
	
	/// <summary>
	/// Draw order sets layering: later calls paint over earlier ones, so dialogs end up on top of
	/// everything.
	/// </summary>
	void OnGUI()
	{
		GUI.skin = m_skinEmpty;
		
		
		
		RenderPause();
		RenderRadar();
		RenderScore();
		m_slotsBalls.DrawSlots();
		RenderArrow();
		RenderStrike();
		RenderPrize();
		RenderDialog();
	}
}
