/*
 * Runs the game's front-end menus as a state machine drawn with Unity's immediate-mode GUI. Each
 * OnGUI pass applies any menu state requested through Global, runs the inherited Logic step,
 * rescales fonts to the screen height, and then draws and handles the buttons of the current
 * state; button clicks call ChangeState. ChangeState and PopStateStack keep a stack of visited
 * menus, so the Back button and the Escape key walk back along the path taken. When the base pop
 * fails, they fall back to the main menu or the exit prompt. The highscores screen fetches scores
 * over HTTP in a coroutine, and while the table is shown, touch input is passed on to a scrolling
 * slot table.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MenusScript : StateManager
{
	//STATES
	public const int STATE_NULL = -1;
	/// <summary>
	/// State ids are compared against the inherited m_state in OnGUI, ChangeState, PopStateStack
	/// and Update, so each value must stay distinct.
	/// </summary>
	public const int STATE_MENU_SPONSOR = 0;
	public const int STATE_MENU_LOGO = 1;
	public const int STATE_MENU_MAIN = 2;
	public const int STATE_MENU_GAME_MODE = 3;
	public const int STATE_MENU_NEW_GAME = 4;
	public const int STATE_MENU_PLAY = 5;
	public const int STATE_MENU_SURVIVAL = 6;
	public const int STATE_MENU_HIGHSCORES = 7;
	public const int STATE_MAIN_CREDITS = 8;
	public const int STATE_LOADING_GAME = 9;
	public const int STATE_STORY_GAME = 10;
	public const int STATE_EXIT = 12;

	//FONTS
	public const float SIZE_TEXT = 2.0f;
	/// <summary>
	/// Text line height in pixels at a 740-pixel reference screen height; SetFontSizes scales it
	/// linearly to the real height.
	/// </summary>
	public const float HEIGHT_TEXT = 41.27f;
	/// <summary>
	/// At the 740-pixel reference, SetFontSizes produces exactly this value, because 1850 / 740 =
	/// 2.5.
	/// </summary>
	public const float SIZE_TEXT_SMALL = 2.5f;
	/// <summary>
	/// Scaled by SetFontSizes to the real screen height, then used to centre small labels
	/// vertically inside buttons.
	/// </summary>
	public const float HEIGHT_TEXT_SMALL = 33.02f;
	/// <summary>
	/// Matches the tiny size that SetFontSizes computes at the 740-pixel reference, since 2960 /
	/// 740 = 4.0.
	/// </summary>
	public const float SIZE_TEXT_TINY = 4.0f;
	public const float HEIGHT_TEXT_TINY = 20.63f;
	
	/// <summary>
	/// Cached by the Instance getter, which fills it on first use.
	/// </summary>
	private static MenusScript  _instance;
	public Font Font1, FontWhite;
	public GUISkin m_skinMediumButton, m_skinLargeButton, m_skinButtonCredits, m_skinEmpty;
	public Texture2D m_black, m_imageLogo, m_imageMenuMain, m_imageBackgroundMain, m_imageMenuPlay, m_imageMenuSurvival, m_imageMenuHighscores, m_imageMenuCredits, m_textTitle, m_button, m_soundOn, m_soundOff;
	public GameObject m_levelSelectorObj;
	public Texture2D m_backgroundTitle, m_highscoreBackground, m_highscoreEntry, m_iconHighscore, m_iconCredits, m_iconGameMode, m_iconStory, m_arrowUp, m_arrowDown;
	public Texture2D m_storyGame;
	public Texture2D m_iconAppleStore, m_iconGooglePlay,  m_iconAmazonStore,  m_iconWindowsPhone;

	/// <summary>
	/// Holds the request created when the highscores screen starts; WaitGetScores reads it from
	/// here.
	/// </summary>
	private WWW m_consultHighscoreURL;
	/// <summary>
	/// Rebuilt from each successful server reply and handed to the slot table.
	/// </summary>
	private List<Score> m_scores;
	/// <summary>
	/// Gates both the drawing of the slot table and the forwarding of finger events to it.
	/// ChangeState clears it, so leaving the highscores screen stops both.
	/// </summary>
	private bool m_displayingSlotsHighscores;
	private SlotsHighscores m_slotsHighscores;
	/// <summary>
	/// Component of the instance spawned from m_levelSelectorObj when the play screen starts; OnGUI
	/// calls its Logic every pass while in that state.
	/// </summary>
	private LevelSelector m_levelSelector;

	//fonts
	private Color m_color;
	/// <summary>
	/// Recomputed by SetFontSizes on every OnGUI pass, so these follow screen size changes.
	/// </summary>
	private float m_sizeText, m_heightText, m_sizeTextSmall, m_heightTextSmall, m_sizeTextTiny, m_heightTextTiny;

	//fingers
	private Vector2 m_fingerDownPosition = Vector2.zero;
	private Vector2 m_fingerMovePosition = Vector2.zero;
	private Vector2 m_fingerUpPosition = Vector2.zero;

//debug
	private int m_heightTextDebug = -1000;




	//public methods

	public MenusScript()
	{
		// Starts at the logo splash. This call goes through the override, so which branch runs
		// depends on the inherited starting m_state.
		ChangeState(STATE_MENU_LOGO);
	}


	/// <summary>
	/// Lazy singleton: returns the cached component, otherwise searches the scene for one, and only
	/// as a last resort creates a new GameObject carrying a fresh MenusScript. Unity's overloaded
	/// bool test also treats a destroyed component as missing.
	/// </summary>
	public static MenusScript Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof (MenusScript)) as MenusScript;

				if(!_instance)
				{
					var obj = new GameObject();
					obj.name = "MenusScript";
					
					_instance = obj.AddComponent(typeof (MenusScript)) as MenusScript;
				}
			}
			
			return _instance;
		}
	}

	public Vector2 FingerDownPosition
	{
		get{return m_fingerDownPosition;}
	}

	public Vector2 FingerMovePosition
	{
		get{return m_fingerMovePosition;}
	}
	
	public Vector2 FingerUpPosition
	{
		get{return m_fingerUpPosition;}
	}
	
	public float SizeText
	{
		get{return m_sizeText;}
	}
	
	public float HeightText
	{
		get{return m_heightText;}
	}
	
	public float SizeTextSmall
	{
		get{return m_sizeTextSmall;}
	}
	
	public float HeightTextSmall
	{
		get{return m_heightTextSmall;}
	}

	public float SizeTextTiny
	{
		get{return m_sizeTextTiny;}
	}
	
	public float HeightTextTiny
	{
		get{return m_heightTextTiny;}
	}


	void Start () {}
	void Destroy () {}

	void OnFingerDown( FingerDownEvent eventfinger )
	{
		// Gesture events use a bottom-left origin while GUI rects use a top-left one, so the y
		// value is flipped. On a 720-pixel-high screen, a touch at y = 100 becomes 620.
		m_fingerDownPosition = eventfinger.Position;
		Vector2 pos = new Vector2(m_fingerDownPosition.x, Screen.height - m_fingerDownPosition.y);

		// Touches only matter to the highscore table; every other screen reads its input through
		// GUI.Button.
		if(m_displayingSlotsHighscores)
		{				
			m_slotsHighscores.OnFingerDown(pos);		
		}
	}

	void OnFingerMove( FingerMotionEvent eventfinger )
	{
		// Same y flip as OnFingerDown, so the slot table receives GUI coordinates for drags too.
		m_fingerMovePosition = eventfinger.Position;
		Vector2 pos = new Vector2(m_fingerMovePosition.x, Screen.height - m_fingerMovePosition.y);

		if(m_displayingSlotsHighscores)
		{				
			m_slotsHighscores.OnFingerMove(pos);		
		}
	}

	void OnFingerUp( FingerUpEvent eventfinger )
	{
		// Same y flip, applied to the release point.
		m_fingerUpPosition = eventfinger.Position;
		Vector2 pos = new Vector2(m_fingerUpPosition.x, Screen.height - m_fingerUpPosition.y);

		if(m_displayingSlotsHighscores)
		{				
			m_slotsHighscores.OnFingerUp(pos);		
		}
	}

	/// <summary>
	/// Starts the menu music if it is idle and sets the volume from the global sound flag. With
	/// sound off the track keeps playing at volume 0, so turning sound back on resumes it without a
	/// restart.
	/// </summary>
	private  void PlayMainMenuMelody()
	{
		if(!audio.isPlaying)
			audio.Play();

		if(Global.Sound)
			audio.volume = 1.0f;
		else
			audio.volume = 0.0f;
	}
	
	/// <summary>
	/// Draws the title logo two-thirds of the screen wide and about a fifth as tall, and returns
	/// the y where content below it should start. At 720 pixels high: height = 149, top = 59.6,
	/// bottom = 208.6, and the return value is 238, leaving a gap of about 0.2 * height.
	/// </summary>
	private int DrawLogoPage(Texture2D _texture)
	{
		int height = Screen.height/5 + 5;
		int width = 2*Screen.width/3;
		
		Global.DrawScaled(new Rect((Screen.width - width)/2, 0.4f*height, width, height), _texture);
		
		return (int)(1.6f*height);
	}

	/// <summary>
	/// Draws a title bar four-fifths of the screen wide and a tenth as tall, set a third of its
	/// height down from the top, with the text centred vertically using the small line height.
	/// </summary>
	private void DrawTitlePage(string _text)
	{
		int width = 4*Screen.width/5;
		int heightTitle = Screen.height/10;
		
		Rect positionTitle = new Rect((Screen.width - width)/2, heightTitle/3, width, heightTitle);
		
		GUI.DrawTexture(positionTitle, m_backgroundTitle);		
		FontsBitmaps.TexturedGUILabel(new Rect(positionTitle.x, positionTitle.y + (heightTitle - m_heightTextSmall)/2, width, heightTitle), _text, Font1, m_sizeTextSmall);
	}

	/// <summary>
	/// Title bar like DrawTitlePage, but with a square icon at its right end and the label narrowed
	/// so the two do not overlap.
	/// </summary>
	private void DrawTitlePageIcon(string _text, Texture _icon)	
	{
		int width = 4*Screen.width/5;
		int heightTitle = Screen.height/10;
		// At 720 pixels high, heightTitle = 72, the icon is 43 pixels square, and 59 pixels are
		// reserved for it on the right, which is wider than the icon itself.
		int heightIcon = 6*heightTitle/10;
		int width_Icon = (int)(5.5f*heightIcon/4.0f);
		
		Rect positionTitle = new Rect((Screen.width - width)/2, heightTitle/3, width, heightTitle);
		GUI.DrawTexture(positionTitle, m_backgroundTitle);		
		FontsBitmaps.TexturedGUILabel(new Rect(positionTitle.x, positionTitle.y + (heightTitle - m_heightTextSmall)/2, width - width_Icon, heightTitle), _text, FontWhite, m_sizeTextSmall);
		GUI.DrawTexture(new Rect(positionTitle.x + positionTitle.width - width_Icon, positionTitle.y + (positionTitle.height - heightIcon)/2, heightIcon, heightIcon), _icon);
	}

	/// <summary>
	/// Scale factors vary inversely with screen height and line heights vary directly with it, both
	/// against a 740-pixel reference. At 740 the factors equal the SIZE_TEXT constants exactly; at
	/// 720, m_sizeText is 2.06 and m_heightText is 40.15.
	/// </summary>
	void SetFontSizes()
	{
		m_sizeText = 1480.0f/Screen.height;
		m_heightText = HEIGHT_TEXT*Screen.height/740.0f;
		
		m_sizeTextSmall = 1850.0f/Screen.height;
		m_heightTextSmall = HEIGHT_TEXT_SMALL*Screen.height/740.0f;
		
		m_sizeTextTiny = 2960.0f/Screen.height;
		m_heightTextTiny = HEIGHT_TEXT_TINY*Screen.height/740.0f;
	}

	/// <summary>
	/// Coroutine started from the highscores state. It waits for the request, parses the reply into
	/// scores, builds the slot table, and finally moves the screen past its loading steps.
	/// </summary>
	public IEnumerator WaitGetScores()
	{
		// Copies the field into a local so that a later assignment to m_consultHighscoreURL does
		// not change which request this coroutine reads.
		WWW consultHighscoreURL = m_consultHighscoreURL;
		yield return consultHighscoreURL;
		
		// check for errors
		if (consultHighscoreURL.error != null)
		{
			Debug.Log ("Error consulting: " + consultHighscoreURL.error);
		}
		else
		{
			Debug.Log ("Finished consulting data::m_consultHighscoreURL.text=" + consultHighscoreURL.text);

			// The reply is a '#'-separated list of entries. Pieces of length 0 or 1, such as the
			// empty piece after a trailing '#', are skipped, so an empty reply yields an empty
			// list.
			string[] package = consultHighscoreURL.text.Split('#');

			m_scores = new List<Score>();

			for(int i = 0; i<package.Length; i++)
			{
				if(package[i].Length > 1)
				{
					m_scores.Add(new Score(package[i]));
				}
			}

			m_displayingSlotsHighscores = true;
			// The table is 20 pixels narrower than the screen and therefore starts at x = 10. At
			// 1280x720 it is 1260 wide, begins at y = 144, and shows six 72-pixel slots in a
			// 432-pixel view.
			int widthHighscoreTable = Screen.width - 20;
			int heightSlotHighscores = Screen.height / 10;
			m_slotsHighscores = new SlotsHighscores((Screen.width - widthHighscoreTable)/2, 2*Screen.height / 10, widthHighscoreTable, heightSlotHighscores, 6* heightSlotHighscores, m_scores);
		}

		// Runs after both success and error, so the screen always leaves the loading steps. On
		// error the display flag stays false and the default case draws no table.
		if(m_state == STATE_MENU_HIGHSCORES)
			m_iterator = 100;
	}


	/// <summary>
	/// Decides whether the move goes on the back stack. Leaving a transient state (splash, loading,
	/// exit, null) replaces the state without pushing. Leaving the main menu first clears the stack
	/// so history restarts there. Every other move is pushed.
	/// </summary>
	public override void ChangeState (int newState)
	{
		// Clearing this flag on every transition stops finger forwarding and table drawing as soon
		// as the highscores screen is left.
		m_displayingSlotsHighscores = false;

		switch(m_state)
		{
		case STATE_LOADING_GAME:
		case STATE_EXIT:
		case STATE_NULL:
		case STATE_MENU_SPONSOR:
		case STATE_MENU_LOGO:
			base.ChangeState(newState);
			break;
		case STATE_MENU_MAIN:
			ClearStack();					
			PushState(newState);
			break;
		default:
			PushState(newState);
			break;
		}
	}
	
	/// <summary>
	/// Goes back one menu. If the base stack cannot pop, Back from the main menu opens the exit
	/// prompt and Back from anywhere else jumps straight to the main menu without pushing. It
	/// returns true in every case.
	/// </summary>
	public override bool PopStateStack()
	{
		if(!base.PopStateStack())
		{
			switch(m_state)
			{
			case STATE_MENU_MAIN:
				ChangeState(STATE_EXIT);
				break;
			default:
				base.ChangeState(STATE_MENU_MAIN);
				break;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Finds the object tagged for finger gestures and destroys it if present.
	/// </summary>
	void ReleaseMemory()
	{
		GameObject fingerGestures = GameObject.FindGameObjectWithTag ("FingerGesturesTag");
		if(fingerGestures != null)
		{	Debug.Log("MenuScript::ReleaseMemory::DESTROYED FINGER GESTURES");
			GameObject.DestroyObject(fingerGestures);		
		}
		
		Debug.Log("MenuScript::ReleaseMemory::RELEASED MEMORY!!!!!!!!!!!!!!!!!!!!!!");
	}








	//drawing

	void OnGUI()
	{		
		// Default skin for the large menu buttons. Branches that need other skins switch it before
		// drawing.
		GUI.skin = m_skinLargeButton;
		
		int height;
		// Default button size: 70% of the screen width by a tenth of its height. Several states
		// recompute these before use.
		int width = (int)(3.5f * Screen.width/5.0f);
		int posX, posY;
		int left, up;

		height = Screen.height/10;
		
		//check to turn to menustate
		if(Global.AskToGoToMenuState != STATE_NULL)
		{
			// Other code can request a menu state through Global. Resetting the request to
			// STATE_NULL afterwards makes it apply only once.
			ChangeState(Global.AskToGoToMenuState);
			Global.AskToGoToMenuState = STATE_NULL;
		}

		Logic();		
		// Recomputed on every pass so the label sizes below always match the current screen
		// height.
		SetFontSizes();

		switch(m_state)
		{
		case STATE_MENU_SPONSOR:
			break;
		case STATE_MENU_LOGO:
			
			// Fade sequence driven by m_iterator and m_timeAcum: step 1 makes the logo
			// transparent, step 2 fades it in over 0.5 s, step 3 holds it for 4 s, and step 4
			// fades it out over 0.5 s before opening the main menu.
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			
			switch(m_iterator)
			{
			case 1:
				m_color = new Color(1.0f,1.0f,1.0f,0.0f);
				break;
				
			case 2:
				m_timeAcum += Time.deltaTime;
				// Alpha rises with elapsed time; after 0.2 s it is 0.4. Writing m_iterator back to
				// 1 keeps this step running until 0.5 s have passed, and m_timeAcum is then zeroed
				// for the next step.
				m_color.a = m_timeAcum/0.5f;
				if(m_timeAcum < 0.5f)
				{
					m_iterator = 1;
				}
				else
				{
					m_timeAcum = 0;
				}
				break;
				
			case 3:
				m_color.a = 1.0f;
				m_timeAcum += Time.deltaTime;
				// Holds full opacity. Writing 2 keeps this step running until 4 s have
				// accumulated.
				if(m_timeAcum < 4.0f)
				{
					m_iterator = 2;
				}
				else
				{
					m_timeAcum = 0;
				}
				break;
			case 4:
				m_timeAcum += Time.deltaTime;
				// Alpha falls from 1 to 0; after 0.25 s it is 0.5. Once 0.5 s have passed, the
				// splash is replaced by the main menu.
				m_color.a = 1.0f -(m_timeAcum/0.5f);
				if(m_timeAcum < 0.5f)
				{
					m_iterator = 3;
				}
				else
				{
					ChangeState(STATE_MENU_MAIN);
				}
				break;
			}
			
			// GUI.color tints everything drawn after it in this pass, so the fading alpha applies
			// to the logo image.
			GUI.color = m_color;
			Global.DrawScaledWidth(new Rect(0, 0, Screen.width, Screen.height),m_imageLogo);
			break;

		case STATE_MENU_MAIN:
			switch(m_iterator)
			{
			case 1:
				// A negative timeout keeps the device screen awake while the menus are open.
				Screen.sleepTimeout = -1;//stop sleep
				// Resets the tint left over from the logo fade so later drawing is fully opaque.
				GUI.color = new Color(1.0f,1.0f,1.0f,1.0f);           
				PlayMainMenuMelody();
				break;
			default:
				break;
			}
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);

			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageMenuMain);		
			
			//logo
			posY = DrawLogoPage(m_textTitle);
			
			//button play
			posX = (Screen.width  - width)/2;
			// Buttons are drawn with empty captions, and the bitmap-font label is drawn over the
			// same rect afterwards. The button gives the click area and the label gives the text.
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				// Basic ball data is loaded before game-mode selection.
				BallManager.Instance.LoadBasic();
				ChangeState(STATE_MENU_GAME_MODE);
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "PLAY", Font1, m_sizeTextSmall);
			
			//button highscores
			posY += height + height/5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				ChangeState(STATE_MENU_HIGHSCORES);
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "HIGHSCORES", Font1, m_sizeTextSmall);
			
			//button credits
			posY += height + height/5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{				
				ChangeState(STATE_MAIN_CREDITS);			
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "CREDITS", Font1, m_sizeTextSmall);
			
			
			//button sound
			GUI.skin = m_skinEmpty;
			// Square sound toggle in the top-left corner, one fourteenth of the screen height
			// wide.
			int sizeLeft = Screen.height/14;
			posX = 10;
			posY = 10;
			if(GUI.Button(new Rect(posX, posY, sizeLeft, sizeLeft), string.Empty)) 
			{				
				// Flips the global flag, then reapplies the music volume immediately.
				Global.Sound = !Global.Sound;
				PlayMainMenuMelody();
			}
			GUI.DrawTexture(new Rect(posX, posY, sizeLeft, sizeLeft), Global.Sound?m_soundOn:m_soundOff);
			
			
			
			//store buttons
			GUI.skin = m_skinLargeButton;
			// Row of four store icons centred at the bottom. At 1280x720: size 36, step 41, first
			// x 558, row top 679.
			int size = Screen.height/20;
			
			// Caption placed just above the icon row, with a 5-pixel gap.
			FontsBitmaps.TexturedGUILabel(new Rect(0, Screen.height - m_heightTextTiny - size - 5, Screen.width, m_heightTextTiny), "AVAILABLE ON:",Font1, m_sizeTextTiny);
			
			left = size + 5;
			posX = (Screen.width  - 4 * left)/2;
			up = Screen.height - left;
			
			if(GUI.Button(new Rect(posX, up, size, size), string.Empty)) 
			{
				// ExternalEval runs this script in the web page hosting the player, opening the
				// store page in a new window.
				Application.ExternalEval("window.open('http://www.studio.example/node/29','_blank')");
			}
			GUI.DrawTexture(new Rect(posX, up, size, size), m_iconAppleStore);
			posX += left;
			if(GUI.Button(new Rect(posX, up, size, size), string.Empty))
			{
				Application.ExternalEval("window.open('https://play.google.com/store/apps/details?id=net.example.BowlingOfTheDeath&hl=en','_blank')");
			}
			GUI.DrawTexture(new Rect(posX, up, size, size), m_iconGooglePlay);
			posX += left;
			if(GUI.Button(new Rect(posX, up, size, size), string.Empty))
			{
				Application.ExternalEval("window.open('http://www.amazon.com/Game-Studio-Bowling-Death/dp/YOUR_AMAZON_PRODUCT_ID','_blank')");
			}
			GUI.DrawTexture(new Rect(posX, up, size, size), m_iconAmazonStore);
			posX += left;
			if(GUI.Button(new Rect(posX, up, size, size), string.Empty))
			{
				Application.ExternalEval("window.open('http://www.windowsphone.com/s?appid=YOUR_WINDOWS_PHONE_APP_ID','_blank')");
			}
			GUI.DrawTexture(new Rect(posX, up, size, size), m_iconWindowsPhone);
			
			
			//Version info
			FontsBitmaps.TexturedGUILabel(new Rect(0, 5, Screen.width, m_heightTextTiny), "version 1.3".ToUpper(), Font1, m_sizeTextTiny, FontsBitmaps.ALIGN_RIGHT);
			
			break;
			
		case STATE_MENU_GAME_MODE:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);		
			
			DrawTitlePageIcon("GAME MODE", m_iconGameMode);
			
			//button play
			posX = (Screen.width  - width)/2;
			posY = Screen.height/4;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				// While the global level is still the tutorial level there is nothing to continue,
				// so the new-game/continue screen is skipped and the story intro opens directly.
				if(Global.Level == Global.LEVEL_TUTORIAL)
				{
					//0- management memory of past levels
					BallManager.Instance.Delete();
					ChangeState(STATE_STORY_GAME);
				}
				else
					ChangeState(STATE_MENU_NEW_GAME);
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "STORY", Font1, m_sizeTextSmall);
			
			//button highscores
			posY += height + height/5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 		
			{	
				// Survival mode skips level selection and goes straight to loading.
				Global.GameMode = Global.GAME_MODE_SURVIVAL;
				ChangeState(STATE_LOADING_GAME);
			}			
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "SURVIVAL", Font1, m_sizeTextSmall);
			break;
			
		case STATE_MENU_NEW_GAME:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);		
			
			DrawTitlePageIcon("STORY",m_iconStory);
			
			//button play
			posX = (Screen.width  - width)/2;
			posY = Screen.height/4;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{		
				// NEW GAME deletes the ball manager's data first; CONTINUE goes to level selection
				// without deleting it.
				BallManager.Instance.Delete();
				ChangeState(STATE_STORY_GAME);
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "NEW GAME", Font1, m_sizeTextSmall);
			
			//button highscores
			posY += height + height/5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				ChangeState(STATE_MENU_PLAY);
			}		
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "CONTINUE", Font1, m_sizeTextSmall);
			break;
		case STATE_STORY_GAME:

			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_storyGame);		

			GUI.skin = m_skinMediumButton;
			
			// NEXT button in the bottom-right corner, 40% of the screen wide, mirroring the Back
			// button on the left.
			height = Screen.height/10;
			width = Screen.width/2;
			width = 4*width/5;
			posX = Screen.width - width - 5;		
			posY = Screen.height - height;
			
			if(GUI.Button(new Rect(posX, posY, width, height-5), string.Empty)) 
			{
				// The story intro leads into level selection, which ChangeState pushes so Back
				// returns here.
				ChangeState(STATE_MENU_PLAY);
			}
			
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height-5), "NEXT", Font1, m_sizeTextSmall);
			break;


		case STATE_MENU_PLAY:
			
			switch(m_iterator)
			{
			case 1:
				// On step 1, the level selector prefab is instantiated and initialised. Every pass
				// after that only calls its Logic.
				GameObject go = (GameObject) Instantiate(m_levelSelectorObj);
				m_levelSelector = go.GetComponent<LevelSelector>();
				m_levelSelector.Init();
						
				break;
				
			default:
				break;
			}
					
					
			m_levelSelector.Logic();
			
			GUI.skin = m_skinMediumButton;
			
			height = Screen.height/10;
			width = Screen.width/2;
			width = 4*width/5;
			posX = Screen.width - width - 5;		
			posY = Screen.height - height;
			
			if(GUI.Button(new Rect(posX, posY, width, height-5), string.Empty)) 
			{
				// Leaving level selection through PLAY fixes the game mode before the loading
				// screen runs.
				Global.GameMode = Global.GAME_MODE_3_STRIKES;				
				ChangeState(STATE_LOADING_GAME);
			}
			
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height-5), "PLAY", Font1, m_sizeTextSmall);
			break;


		case STATE_MENU_SURVIVAL:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageMenuMain);		
			
			DrawTitlePage("SURVIVAL");
			
			// Narrows the default button width to two-thirds, giving a smaller PLAY button in the
			// bottom-right corner.
			width = 2*width/3;
			
			posX = Screen.width - width - 5;		
			posY = Screen.height - height - 5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Global.GameMode = Global.GAME_MODE_SURVIVAL;
				ChangeState(STATE_LOADING_GAME);
			}		
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightText)/2, width, height), "PLAY", Font1, m_sizeText);
			break;
			
		case STATE_MENU_HIGHSCORES:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);		
			
			DrawTitlePageIcon("HIGHSCORES",m_iconHighscore);
			
			switch(m_iterator)
			{
			// Step 1 creates the score request and starts WaitGetScores. Step 2 writes m_iterator
			// back to 1, the same pattern the logo fades use to stay on a step. The "LOADING..."
			// text stays up until the coroutine sets m_iterator to 100.
			case 1:
				posX = (Screen.width  - width)/2;
				posY = Screen.height/4;
				FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightText)/2, width, height), "LOADING...", Font1, m_sizeText);			
				
				m_consultHighscoreURL = new WWW("http://www.studio.example/ZombieBowling_Consult.php");
				StartCoroutine(WaitGetScores());
				break;
				
			case 2:
				posX = (Screen.width  - width)/2;
				posY = Screen.height/4;
				FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightText)/2, width, height), "LOADING...", Font1, m_sizeText);			
				m_iterator = 1;
				break;
			// Reached only after WaitGetScores has finished. The flag is true only if the fetch
			// succeeded.
			default:
					
				if(m_displayingSlotsHighscores)
				{
					m_slotsHighscores.DrawSlots();
				}
				
				break;
			}
			

			
			break;
			
		case STATE_MAIN_CREDITS:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);
			
			DrawTitlePageIcon("CREDITS",m_iconCredits);
			
			GUI.skin = m_skinButtonCredits;
			
			// Four credit rows, each a sixth and a half of the screen height tall and five-sixths
			// of its width. The start y is computed with integer division first: 720 / 8 = 90, and
			// 90 * 1.5 = 135.
			height = (int)(Screen.height/6.5f);
			width = 5*Screen.width/6;
			posX = (Screen.width  - width)/2;
			posY = (int)((Screen.height/8)*1.5f);
			
			
			//background for the credits
			GUI.DrawTexture(new Rect(posX - 5, posY - 5, width + 10, (height + 5)*4), m_highscoreBackground);
			
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Application.ExternalEval("window.open('http://www.studio.example','_blank')");
			}
			// Each row shows its role in tiny text just above the row's vertical centre and the
			// name in small text just below it.
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 -  m_heightTextSmall - 2, width, height), "DESIGN AND CODE", FontWhite, m_sizeTextTiny, FontsBitmaps.ALIGN_LEFT);
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 + 2, width, height), "ALEX MORGAN", FontWhite, m_sizeTextSmall, FontsBitmaps.ALIGN_LEFT);
			posY += height + 5;
			
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Application.ExternalEval("window.open('http://www.illustrator.example','_blank')");
			}
			
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 -  m_heightTextSmall - 2, width, height), "ILLUSTRATOR", FontWhite, m_sizeTextTiny, FontsBitmaps.ALIGN_LEFT);
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 + 2, width, height), "SAM TAYLOR", FontWhite, m_sizeTextSmall, FontsBitmaps.ALIGN_LEFT);
			posY += height + 5;
			
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Application.ExternalEval("window.open('http://www.artist3d.example','_blank')");
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 -  m_heightTextSmall - 2, width, height), "ARTIST 3D", FontWhite, m_sizeTextTiny, FontsBitmaps.ALIGN_LEFT);
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 + 2, width, height), "CHRIS BAKER", FontWhite, m_sizeTextSmall, FontsBitmaps.ALIGN_LEFT);				
			posY += height + 5;		
			
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Application.ExternalEval("window.open('http://www.musician.example/','_blank')");
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 -  m_heightTextSmall - 2, width, height), "MUSIC", FontWhite, m_sizeTextTiny, FontsBitmaps.ALIGN_LEFT);
			FontsBitmaps.TexturedGUILabel(new Rect(posX + width/20, posY + height/2 + 2, width, height), "JORDAN T.LEE", FontWhite, m_sizeTextSmall, FontsBitmaps.ALIGN_LEFT);
			posY += height + 5;
			
			break;
		case STATE_EXIT:

			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);
			
			DrawTitlePageIcon("EXIT?",m_iconStory);
			
			//button play
			posX = (Screen.width  - width)/2;
			posY = Screen.height/4;
			// YES quits the application; NO returns to the main menu, which ChangeState treats as
			// a replacement because the exit state is transient.
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				Application.Quit();	
			}
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "YES", Font1, m_sizeTextSmall);
			
			//button highscores
			posY += height + height/5;
			if(GUI.Button(new Rect(posX, posY, width, height), string.Empty)) 
			{
				ChangeState(STATE_MENU_MAIN);
			}			
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightTextSmall)/2, width, height), "NO", Font1, m_sizeTextSmall);
			break;
		case STATE_LOADING_GAME:
			switch(m_iterator)
			{
			// Step 1 fades the music out over 2 s when sound is on. After 0.5 s the volume is (2 -
			// 0.5) / 2 = 0.75. Writing 0 keeps this step running until 2 s have passed.
			case 1://start sound closing
				m_timeAcum += Time.deltaTime;
				if(Global.Sound)
					audio.volume = ((2.0f - m_timeAcum)/2.0f);
				
				if(m_timeAcum < 2.0f)
				{
					m_iterator = 0;
				}				
				break;
			case 2:
				break;			
			case 3://garbage collector		
				
				// Forces a garbage collection before the game scene is loaded.
				System.GC.Collect();
				break;				
			case 4://load basic loader
				// Replaces the menu scene with the scene named "Engine". The loading screen drawn
				// below stays up until then.
				Application.LoadLevel("Engine");
				break;
			}
			
			
			//State loading			
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_black);
			Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_imageBackgroundMain);
			
			posX = (Screen.width - width)/2;
			posY = Screen.height/4;
			FontsBitmaps.TexturedGUILabel(new Rect(posX, posY + (height - m_heightText)/2, width, height), "LOADING...", Font1, m_sizeText);
			break;
		}
		
			
		// Back button shown on every sub-menu. It is hidden on the main menu, the splash states,
		// the loading screen and the exit prompt, where YES/NO already serve that role.
		if(m_state != STATE_MENU_MAIN && m_state != STATE_LOADING_GAME && m_state != STATE_MENU_LOGO && m_state != STATE_MENU_SPONSOR && m_state != STATE_EXIT)
		{
			GUI.skin = m_skinMediumButton;
			
			height = Screen.height/10;
			width = Screen.width/2;
			// Bottom-left, 40% of the screen wide and 5 pixels shorter than a tenth of its height.
			Rect positionBackButton = new Rect(5, Screen.height - height, 4*width/5, height-5);
			
			if(GUI.Button(positionBackButton, string.Empty))
			{
				// Same path as the Escape key in Update, so both back actions behave the same way.
				PopStateStack();
			}
			
			FontsBitmaps.TexturedGUILabel(new Rect(positionBackButton.x, positionBackButton.y + (height - m_heightTextSmall)/2, positionBackButton.width, positionBackButton.height), "BACK", Font1, m_sizeTextSmall);
		}
	}
	
	void Update()
	{
		// Escape works as Back except during loading and the splash states. There the key press is
		// read but ignored, so the user cannot leave mid-transition.
		if(m_state != STATE_LOADING_GAME && m_state != STATE_MENU_LOGO && m_state != STATE_MENU_SPONSOR)
		{
			if(Input.GetKeyDown(KeyCode.Escape))
			{
				PopStateStack();
			}
		}
		else
			if(Input.GetKeyDown(KeyCode.Escape))
		{
			//do nothing, don't close
		}
	}
}
