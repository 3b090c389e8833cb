/*
 * Runs a scripted dialog box and tutorial sequence from an XML text asset. Init picks the asset by
 * dialog type and level, turns each "dialog" element into a DialogEntry, and starts the appear
 * state. Render is called each GUI frame: it grows the box, shows the entries one at a time in the
 * idle state, then shrinks the box until the state becomes STATE_NULL. An entry can carry an
 * action string that hands control to gameplay: the dialog hides, animates a tutorial hand or
 * waits, and OnBasicEvent moves it on when the matching game event arrives. m_counter, m_action
 * and the two render flags are the state these paths share, and Destroy must be called to
 * unsubscribe the handler that Init adds.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

public class Dialog : StateManager
{
	/// <summary>
	/// State ids handed to the inherited ChangeState; STATE_NULL is both the finished state and the
	/// result of an Init that found no data.
	/// </summary>
	public const int STATE_IDLE = 0;
	public const int STATE_APPEAR = 1;
	public const int STATE_DISAPPEAR = 2;
	public const int STATE_NULL = -1;
	/// <summary>
	/// Values an entry's align attribute may hold; SetUpAlign turns each one into a vertical
	/// position for the box.
	/// </summary>
	public const string ALIGN_CENTER = "CENTER";
	public const string ALIGN_BOTTOM = "BOTTOM";
	public const string ALIGN_TOP = "TOP";
	/// <summary>
	/// Action names compared against an entry's action attribute; each one selects setup code in
	/// Render's idle state and per-frame code in RenderAction.
	/// </summary>
	public const string ACTION_MOVE_HORIZONTAL_TUTORIAL = "MOVE_HORIZONTAL_TUTORIAL";
	public const string ACTION_THROW_VERTICAL_TUTORIAL = "THROW_VERTICAL_TUTORIAL";
	public const string ACTION_FOCUS_IN_SURVIVOR = "FOCUS_IN_SURVIVOR";
	public const string ACTION_FOCUS_IN_ZOMBIE="FOCUS_IN_ZOMBIE";
	public const string ACTION_THROW_VERTICAL_TUTORIAL_AND_STOP_COLLISION_ENEMY = "THROW_VERTICAL_TUTORIAL_AND_STOP_COLLISION_ENEMY";
	public const string ACTION_ACTIVATE_BALL_POWER = "ACTIVATE_BALL_POWER";
	public const string ACTION_START_BOARD= "START_BOARD";
	public const string ACTION_TRAVELLING_TO_MICHAEL = "TRAVELLING_TO_MICHAEL";
	public const string ACTION_TRAVELLING_BACK = "TRAVELLING_BACK";
	public const string ACTION_SHOW_FACING_BUTTONS = "SHOW_FACING_BUTTONS";
	/// <summary>
	/// Dialog types accepted by Init; only the two level types use the level index to pick an asset
	/// from an array.
	/// </summary>
	public const int DIALOG_LEVEL_BEGIN = 0;
	public const int DIALOG_LEVEL_END = 1;
	public const int DIALOG_SURVIVOR = 2;
	public const int DIALOG_SHOP = 3;
	public const int DIALOG_BALL_EXTRA = 4;
	public const int DIALOG_BALL_GUIDED = 5;
	public const int DIALOG_SURVIVAL = 6;
	public const int DIALOG_MICHAEL = 7;
	public const int DIALOG_SURVIVAL_SHOP = 8;
	
	public GUISkin m_skinGame;
	public GUISkin m_skinEmpty;
	public Texture2D m_shadow;
	public Texture2D m_black;
	public Texture2D m_green;
	public Texture2D m_baseDialog;
	/// <summary>
	/// Each portrait array is indexed 0, 1 and 2 for the NORMAL, ANGRY and FUNNY faces in
	/// GetTextureCharacterAndFace.
	/// </summary>
	public Texture2D[] prota;
	public Texture2D[] doctor;
	public Texture2D[] survivor;
	public Texture2D[] michael;
	public Texture2D m_baseCharacter;
	public Texture2D m_selectedCharacter;
	public TextAsset[] levelsDataBegin;
	public TextAsset[] levelsDataEnd;
	public TextAsset tutorialShop;
	public TextAsset tutorialSurvivor;
	public TextAsset tutorialBallExtraPress;
	public TextAsset tutorialBallGuided;
	public TextAsset tutorialSurvival;
	public TextAsset levelEnd;
	public TextAsset tutorialSurvivalShop;
	
	public Texture2D handTutorialVertical;
	public Texture2D handTutorialHorizontal;
	public Texture2D handTutorialPress;
	
	private TextAsset m_data;
	private XmlDocument m_xmlData;
	/// <summary>
	/// Decides whether RenderButtons also draws SKIP and moves NEXT from under the text to a third
	/// of the screen width.
	/// </summary>
	private bool m_skippable;
	private string m_align;
	private string m_action;
	private int m_xIni;
	private int m_yIni;
	private int m_widthDialog;
	private int m_heightDialog;
	/// <summary>
	/// Entries in XML document order; m_counter indexes the one being shown and equals
	/// m_dialogs.Count once the last one has been passed.
	/// </summary>
	private List<DialogEntry> m_dialogs;
	private int m_counter;
	/// <summary>
	/// Keeps the last non-empty entry text, so an entry with empty text only changes a portrait and
	/// leaves the previous line on screen.
	/// </summary>
	private string m_text;
	/// <summary>
	/// Which window, 1 left or 2 right, gets the highlighted frame; it stays 0 until an entry with
	/// text is shown.
	/// </summary>
	private int m_active;
	private string m_windowCharacter1;
	private string m_windowFace1;
	private Texture2D m_windowTexture1;
	private string m_windowCharacter2;
	private string m_windowFace2;
	private Texture2D m_windowTexture2;
	
	/// <summary>
	/// Object taken from the pause event while START_BOARD is running; TRAVELLING_TO_MICHAEL reads
	/// its position and then clears it, so that event has to arrive first.
	/// </summary>
	private GameObject m_michael;
	/// <summary>
	/// When false, Render returns before drawing anything and before calling Logic, so the dialog's
	/// state is held while gameplay goes on.
	/// </summary>
	private bool m_renderDialog = true;
	private bool m_renderAction = true;
	
	/// <summary>
	/// Frames since the current action began, capped at 100; each hand animation takes its start
	/// position when this equals 1.
	/// </summary>
	private int m_iteratorAction;
	/// <summary>
	/// Seconds into the current hand animation cycle; the code resets it to 0 once it passes 4.
	/// </summary>
	private float m_timeAcumAction;
	private Vector2 m_initialPositionHand;
	private Vector2 m_currentPositionHand;
	
	private float m_timeAcumHandPress;
	
	/*GETTERS - SETTERS*/
	
	/*Dialog*/
	public TextAsset Data
	{
		get
		{
			return m_data;
		}
	}
	
	/*PUBLIC - METHODS*/
	
	/*Dialog*/
	public void Init(int _type, int _level, int _widthDialog, int _heightDialog)
	{
		// A type not listed here leaves m_data as it was, which on a fresh instance is null and
		// ends in STATE_NULL.
		switch(_type)
		{
		case DIALOG_LEVEL_BEGIN:
			m_data = levelsDataBegin[_level];
			break;
		case DIALOG_LEVEL_END:
			m_data = levelsDataEnd[_level];
			break;
		case DIALOG_SURVIVOR:
			m_data = tutorialSurvivor;
			break;
		case DIALOG_SHOP:
			m_data = tutorialShop;
			break;
		case DIALOG_BALL_EXTRA:
			m_data = tutorialBallExtraPress;
			break;
		case DIALOG_BALL_GUIDED:
			m_data = tutorialBallGuided;
			break;
		case DIALOG_SURVIVAL:
			m_data = tutorialSurvival;
			break;	
		case DIALOG_MICHAEL:
			m_data = levelEnd;
			break;
		case DIALOG_SURVIVAL_SHOP:
			m_data = tutorialSurvivalShop;
			break;
		}
		
		if(m_data != null)
		{
			m_widthDialog=_widthDialog;
			m_heightDialog=_heightDialog;
			m_xmlData=new XmlDocument();
			m_xmlData.LoadXml(m_data.text);
			XmlNodeList tagDialogs=m_xmlData.GetElementsByTagName("list_dialogs");
			// A missing skip attribute means the dialog can be skipped; only the value "1" counts
			// as true when the attribute is present.
			m_skippable=tagDialogs[0].Attributes["skip"]!=null?tagDialogs[0].Attributes["skip"].Value=="1":true;
			
			if(Global.GameMode == Global.GAME_MODE_3_STRIKES)
			{	
				/*Porque solo en el primer nivel del modo normal puedo querer que no salga el boton de skip*/
				if(_level == Global.LEVEL_TUTORIAL)
				{
					// The flag from the XML is replaced here, so the tutorial level can be skipped
					// only when BallManager's basic tutorial check returns false.
					m_skippable = !BallManager.Instance.TutorialBasic();
				}
			}
			
			m_counter=0;
			XmlNodeList tagADialog=m_xmlData.GetElementsByTagName("dialog");
			m_dialogs=new List<DialogEntry>();
			foreach(XmlNode nodeADialog in tagADialog)
			{
				m_dialogs.Add(new DialogEntry(nodeADialog));
			}
			// The box starts centred; an entry's own align is applied when the appear or idle
			// state begins.
			m_align=ALIGN_CENTER;
			SetUpAlign();
			
			// Each Init that finds data adds one handler, and Destroy removes one, so calling Init
			// twice without Destroy delivers every event twice.
			BasicController.Instance.BasicEvent += OnBasicEvent;
			ChangeState(STATE_APPEAR);
		}
		else
		{
			ChangeState(STATE_NULL);
		}		
	}
	/// <summary>
	/// Advances or hides the dialog in answer to gameplay events, but most branches act only while
	/// m_action matches the step that is waiting for that event.
	/// </summary>
	private void OnBasicEvent(string _nameEvent, params object[] _list)
	{
		if(_nameEvent == WorldEngine.EVENT_MOVE_CAMERA)
		{
			if(m_action == ACTION_MOVE_HORIZONTAL_TUTORIAL)
			{
				// The horizontal swipe tutorial ends on the first camera move; interaction is then
				// turned off again so the next entry must be read first.
				IncreaseDialog();
				BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, false);
			}
		}	
		if(_nameEvent == WorldEngine.EVENT_THROW_BALL)
		{
			// A throw hides both the box and the hand until a later event or the collision check
			// in Render shows the box again.
			m_renderAction = false;
			m_renderDialog = false;
		}
		if(_nameEvent == WorldEngine.EVENT_ACTION_BALL)
		{
			m_renderAction = false;
			m_renderDialog = false;
			/*Le hago que no siga al enemigo*/
			WorldEngine.Instance.TargetBall = null; 
		}
		if(_nameEvent == CCamera.EVENT_CAMERA_PLAYER)
		{
			if(m_action == ACTION_THROW_VERTICAL_TUTORIAL)
			{
				m_renderDialog = true;
				IncreaseDialog();
				BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, false);
			}
			if(m_action == ACTION_ACTIVATE_BALL_POWER)
			{
				m_renderDialog = true;
				IncreaseDialog();
				// For the ball power step the board is also stopped again once the camera is back
				// on the player.
				WorldEngine.Instance.MyGameBoard.StopBoard(false);
				BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, false);
			}
		}
		if(_nameEvent == Player.EVENT_FACING_TARGET)
		{
			if(m_action == ACTION_FOCUS_IN_SURVIVOR)
			{
				m_renderDialog = true;
				IncreaseDialog();
			}
			if(m_action == ACTION_FOCUS_IN_ZOMBIE)
			{
				/*Cuando termina el FOCUS IN ZOMBIE ya paso todo, y no tengo por que hacer nada*/
				m_action = null;
			}
		}
		// Start-board runs until the pattern asks to pause; the board is stopped and the object in
		// the first event argument is kept for the camera move.
		if(_nameEvent == Pattern.EVENT_TRIGGER_PAUSE_FOR_MICHAEL && m_action == ACTION_START_BOARD)
		{
			m_action = null;
			WorldEngine.Instance.MyGameBoard.StopBoard(true);
			m_michael = (GameObject)_list[0];
		}
	}	
	public void Destroy()
	{
		BasicController.Instance.BasicEvent -= OnBasicEvent;
	}
	/// <summary>
	/// Looks up a portrait by character and face names; any character or face not in these cases
	/// gives null, and Render then draws no portrait for that window.
	/// </summary>
	public Texture2D GetTextureCharacterAndFace(string _character, string _face)
	{
		switch(_character)
		{
		case "PROTA":
		{
			switch(_face)
			{
			case "NORMAL":
				return prota[0];
			case "ANGRY":
				return prota[1];
			case "FUNNY":
				return prota[2];
			}
			break;
		}
		case "DOCTOR":
		{
			switch(_face)
			{
			case "NORMAL":
				return doctor[0];
			case "ANGRY":
				return doctor[1];
			case "FUNNY":
				return doctor[2];
			}
			break;
		}
		case "SURVIVOR":
		{
			switch(_face)
			{
			case "NORMAL":
				return survivor[0];
			case "ANGRY":
				return survivor[1];
			case "FUNNY":
				return survivor[2];
			}
			break;
		}
		case "MICHAEL":
		{
			switch(_face)
			{
			case "NORMAL":
				return michael[0];
			case "ANGRY":
				return michael[1];
			case "FUNNY":
				return michael[2];
			}
			break;
		}
		}
		return null;
	}
	/// <summary>
	/// Places the box on a whole-row grid of dialog-height rows. With a screen height of 800 and
	/// m_heightDialog of 100 there are 8 rows: BOTTOM gives 7*8/10 = 5 rows (y = advertising space
	/// + 500), TOP gives 1 row and CENTER gives 3. The integer division throws if m_heightDialog is
	/// 0, and an unknown align leaves the old position.
	/// </summary>
	public void SetUpAlign()
	{	
		int dialogRows = Screen.height/m_heightDialog;
		switch(m_align)
		{
		case ALIGN_BOTTOM:
		{
			m_xIni = 0;
			m_yIni = Global.AdvertisingSpace + (7*dialogRows/10) * m_heightDialog;
			break;
		}
		case ALIGN_TOP:
		{
			m_xIni=0;
			m_yIni=Global.AdvertisingSpace + (2*dialogRows/10) * m_heightDialog;
			break;
		}
		case ALIGN_CENTER:
		{
			m_xIni=0;
			m_yIni=Global.AdvertisingSpace + (4*dialogRows/10) * m_heightDialog;
			break;
		}
		}
	}
	/// <summary>
	/// True after the disappear fade has ended, and at once when Init found no asset for the type.
	/// </summary>
	public bool HasFinished()
	{
		return m_state==STATE_NULL;
	}
	/// <summary>
	/// Moves to the next entry, or starts the disappear fade once m_counter reaches the entry
	/// count; any code that indexes m_dialogs afterwards has to check m_counter first.
	/// </summary>
	public void IncreaseDialog()
	{
		m_counter++;
		if(m_counter >= m_dialogs.Count)
		{
			ChangeState(STATE_DISAPPEAR);
		}
		else
		{
			ChangeState(STATE_IDLE);
		}	
	}
	/*PRIVATE - METHODS*/
	
	/*Dialog*/
	private void RenderAction()
	{	
		// Cleared by the throw and ball action events, so no hand is drawn while the ball is in
		// play.
		if(!m_renderAction)
		{
			return;
		}
		
		/*HACK! Hago que no falle cuando el dialogo se queda en suspensión*/
		if(m_iteratorAction < 100)
		{
			m_iteratorAction++;
		}
		
		m_timeAcumAction += Time.deltaTime;
		
		switch(m_action)
		{
		case ACTION_MOVE_HORIZONTAL_TUTORIAL:
		{	
			if(m_iteratorAction == 1)
			{
				m_initialPositionHand = new Vector2(Screen.width/4, Global.AdvertisingSpace + Screen.height/4);
			}
			
			if(m_timeAcumAction < 2)
			{
				// The hand slides left over two seconds, then holds for two more before the loop
				// restarts. With a width of 1000 it starts at x = 250 + 500 = 750 at t = 0, is at
				// 500 at t = 1 and reaches 250 as t nears 2.
				m_currentPositionHand = m_initialPositionHand + (new Vector2((Screen.width/2) * ((2 - m_timeAcumAction)/2), 0));
			}
			else if(m_timeAcumAction > 4)
			{
				m_timeAcumAction = 0;	
			}
			Global.DrawScaled(new Rect(m_currentPositionHand.x, m_currentPositionHand.y, -1, Screen.height/6), handTutorialHorizontal);
			break;
		}
		case ACTION_THROW_VERTICAL_TUTORIAL:
		{
			if(m_iteratorAction == 1)
			{
				m_initialPositionHand = new Vector2(Screen.width/2, Global.AdvertisingSpace + (3*Screen.height/10));
			}
			
			if(m_timeAcumAction < 2)
			{
				// The same two-second slide as the horizontal case, but on the vertical axis: it
				// starts half a screen height below the start point and moves up to it.
				m_currentPositionHand = m_initialPositionHand + (new Vector2(0, (Screen.height/2) * ((2 - m_timeAcumAction)/2)));
			}
			
			else if(m_timeAcumAction > 4)
			{
				m_timeAcumAction = 0;	
			}
			
			Global.DrawScaled(new Rect(m_currentPositionHand.x, m_currentPositionHand.y, -1, Screen.height/4), handTutorialVertical);
			break;
		}
		case ACTION_FOCUS_IN_SURVIVOR:
		{
			// Hides the box while the player turns; the facing-target event turns it back on and
			// advances.
			m_renderDialog = false;
			break;
		}
		case ACTION_THROW_VERTICAL_TUTORIAL_AND_STOP_COLLISION_ENEMY:
		{
			if(m_iteratorAction == 1)
			{
				m_initialPositionHand = new Vector2(Screen.width/2, Global.AdvertisingSpace + (4*Screen.height/10));
			}
			
			if(m_timeAcumAction < 2)
			{
				// Same upward slide as the plain vertical tutorial, but from a third of the screen
				// height so the hand ends lower on the screen.
				m_currentPositionHand = m_initialPositionHand + (new Vector2(0, (Screen.height/3) * ((2 - m_timeAcumAction)/2)));
			}
			
			else if(m_timeAcumAction > 4)
			{
				m_timeAcumAction = 0;	
			}
			
			Global.DrawScaled(new Rect(m_currentPositionHand.x, m_currentPositionHand.y, -1, Screen.height/4), handTutorialVertical);
			break;
		}
		case ACTION_START_BOARD:
		{
			// The board's Logic is driven from here each frame until the pause event clears
			// m_action.
			WorldEngine.Instance.MyGameBoard.Logic();
			break;
		}
		case ACTION_TRAVELLING_BACK:
		{
			// Waits for the camera, sent back by FollowPlayer in the idle setup, to reach player
			// mode before restarting the board and closing the dialog.
			if(WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER)
			{
				WorldEngine.Instance.MyGameBoard.StartBoard(true);
				ChangeState(STATE_DISAPPEAR);
				m_action = null;
			}
			break;
		}
		case ACTION_SHOW_FACING_BUTTONS:
		{	
			RenderButtons();
			WorldEngine.Instance.MyInterface.RenderArrowsTutorial();
			GUI.skin = m_skinEmpty;
			// An invisible full-screen button drawn with the empty skin, so a tap anywhere
			// advances the dialog.
			if(GUI.Button(new Rect(0, 0, Screen.width, Screen.height), string.Empty))
			{
				IncreaseDialog();
			}		
			break;
		}
		
		case ACTION_ACTIVATE_BALL_POWER:
		{
			m_initialPositionHand = new Vector2(Screen.width/2, Global.AdvertisingSpace + (6*Screen.height/10));
			
			// Pulses the press hand: the larger size for 0.5 s, the smaller one until 1 s, then
			// one frame with no hand while the timer resets.
			m_timeAcumHandPress += Time.deltaTime;
			
			if(m_timeAcumHandPress < 0.5)
			{
				Global.DrawScaled(new Rect(m_initialPositionHand.x, m_initialPositionHand.y, -1, Screen.height/4), handTutorialPress);
			}
			else if(m_timeAcumHandPress < 1)
			{
				Global.DrawScaled(new Rect(m_initialPositionHand.x, m_initialPositionHand.y, -1, Screen.height/4.5f), handTutorialPress);
			}
			else
			{
				m_timeAcumHandPress = 0;
			}
			break;
		}
		}
	}
	/// <summary>
	/// The index check is needed because m_counter equals the entry count while the closing fade is
	/// still drawing.
	/// </summary>
	public void RenderShadow()
	{		
		if(m_counter < m_dialogs.Count && m_dialogs[m_counter].Shadow)
		{
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), m_shadow);
		}	
	}
	/// <summary>
	/// The text area is the box width less two squares of side m_heightDialog, one per portrait.
	/// With a width of 600 and a height of 100, the 100-wide NEXT button is centred under the
	/// 400-wide text area at x = 100 + 150 = 250, and sits 2 pixels below the box at half the box
	/// height.
	/// </summary>
	private void RenderButtons()
	{
		/*Boton NEXT*/
		int textAreaWidth=m_widthDialog-2*m_heightDialog;
		int buttonWidth=m_heightDialog;
		int buttonXIni=m_heightDialog+(textAreaWidth-buttonWidth)/2;
		
		if(m_skippable)
		{
			buttonXIni=Screen.width/3 - buttonWidth/2;
		}
		
		Rect position = new Rect(buttonXIni, m_yIni + m_heightDialog + 2, buttonWidth, m_heightDialog/2);
		if(GUI.Button(position, string.Empty))
		{
			IncreaseDialog();
		}
		
		FontsBitmaps.TexturedGUILabel (new Rect (position.x, position.y  + (position.height-WorldEngine.Instance.HeightTextTiny)/2, position.width, position.height), "NEXT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
		
		/*Boton SKIP*/
		if(m_skippable)
		{
			Rect rectSkip = new Rect(2*Screen.width/3 - buttonWidth/2, m_yIni + m_heightDialog + 2, m_heightDialog, m_heightDialog/2);
			if(GUI.Button(rectSkip, string.Empty))
			{
				// SKIP closes the dialog straight away, whatever entries are still left.
				ChangeState(STATE_DISAPPEAR);
			}
			FontsBitmaps.TexturedGUILabel (new Rect (rectSkip.x, rectSkip.y  + (rectSkip.height-WorldEngine.Instance.HeightTextTiny)/2, rectSkip.width, rectSkip.height), "SKIP", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
		}
	}
	/*MONOBEHAVIOUR - METHODS*/
	
	/*Dialog*/
	public void Render()
	{	
		// This check runs before the m_renderDialog early return because the throw event hides the
		// box. It relies on TargetBall having been set, as the zombie focus step does; within 2
		// units on the XZ plane it freezes the world and shows the next entry.
		if(m_action == ACTION_THROW_VERTICAL_TUTORIAL_AND_STOP_COLLISION_ENEMY && WorldEngine.Instance.MyGameBoard.MyBall != null)
		{
			float distance = Global.DistanceAbsoluteXZ(WorldEngine.Instance.MyGameBoard.MyBall.Character.transform.position, WorldEngine.Instance.TargetBall.transform.position);
			if(distance < 2)
			{
				WorldEngine.Instance.Freeze();
				BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, true);
				IncreaseDialog();
				m_renderDialog = true;
			}
		}
		
		if(!m_renderDialog)
		{
			return;
		}
		
		GUI.skin = m_skinGame;
		// Logic is called only on frames where the box is drawn.
		Logic();
		
		switch(m_state)
		{
		case STATE_APPEAR:
		{
			if(m_iterator == 1)
			{
				if(m_dialogs[m_counter].Align.Length > 0)
				{
					m_align = m_dialogs[m_counter].Align;
					SetUpAlign();
				}
			}
			RenderShadow();
			m_timeAcum+=Time.deltaTime;
			// The box grows from zero to full height over about one second, centred on its final
			// middle line, and then switches to idle.
			float height=m_heightDialog*m_timeAcum;
			GUI.DrawTexture(new Rect(m_xIni, m_yIni+m_heightDialog/2-height/2, m_widthDialog, height), m_baseDialog);
			if(m_timeAcum > 1)
			{
				ChangeState(STATE_IDLE);
			}
			break;
		}
		case STATE_DISAPPEAR:
		{
			if(m_iterator == 1)
			{
				/*Hago que se pueda dejar de realizar el seguimiento del enemigo*/
				WorldEngine.Instance.TargetBall = null;
			}
			RenderShadow();
			m_timeAcum+=Time.deltaTime;
			// The reverse of the appear fade: the height shrinks to zero over about one second
			// before the state becomes STATE_NULL.
			float height=m_heightDialog-m_heightDialog*m_timeAcum;
			GUI.DrawTexture(new Rect(m_xIni, m_yIni+m_heightDialog/2-height/2, m_widthDialog, height), m_baseDialog);
			if(m_timeAcum > 1)
			{
				ChangeState(STATE_NULL);
			}
			break;
		}
		case STATE_IDLE:
		{
			if(m_iterator == 1)
			{
				// Entry setup for the current entry: it fills one of the two portrait windows,
				// updates the text and alignment, and starts any action.
				m_action = null;
				switch(m_dialogs[m_counter].Window)
				{
				case 1:
				{
					m_windowCharacter1=m_dialogs[m_counter].Character;
					m_windowFace1=m_dialogs[m_counter].Face;
					m_windowTexture1=GetTextureCharacterAndFace(m_windowCharacter1, m_windowFace1);
					if(m_dialogs[m_counter].Text.Length > 0)
					{
						m_active=1;
						m_text=m_dialogs[m_counter].Text;
					}
					break;
				}
				case 2:
				{
					m_windowCharacter2=m_dialogs[m_counter].Character;
					m_windowFace2=m_dialogs[m_counter].Face;
					m_windowTexture2=GetTextureCharacterAndFace(m_windowCharacter2, m_windowFace2);
					if(m_dialogs[m_counter].Text.Length > 0)
					{
						m_active=2;
						m_text=m_dialogs[m_counter].Text;
					}
					break;
				}
				}
				if(m_dialogs[m_counter].Align.Length > 0)
				{
					m_align=m_dialogs[m_counter].Align;
					SetUpAlign();
				}
				// An entry with next set to 1 advances at once, so the action read below belongs
				// to the entry now at m_counter, and that is why the bounds check is repeated.
				if(m_dialogs[m_counter].Next == 1)
				{
					IncreaseDialog();
				}
				// Each new action restarts the frame counter and timer and turns hand drawing back
				// on.
				if(m_counter < m_dialogs.Count && m_dialogs[m_counter].Action.Length > 0)
				{
					m_action=m_dialogs[m_counter].Action;	
					m_iteratorAction = 0;
					m_timeAcumAction = 0;
					m_renderAction = true;
					switch(m_action)
					{
						case ACTION_MOVE_HORIZONTAL_TUTORIAL:
						{
							BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, true);
							break;
						}
						case ACTION_THROW_VERTICAL_TUTORIAL:
						{
							BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, true);
							break;
						}
						case ACTION_FOCUS_IN_SURVIVOR:
						{
							/*En esta acción guiamos al jugador al enemigo del survivor*/
							float angle = (WorldEngine.Instance.MyGameBoard.EnemyManager.Survivors[0].InitialAngle * Mathf.Rad2Deg);
							WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTargetTutorial(angle);
							break;
						}
						case ACTION_FOCUS_IN_ZOMBIE:
						{
							/*En esta accíon guiamos al jugador al enemigo pattern*/
							float angle = (WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns[0].InitialAngle * Mathf.Rad2Deg);
							// Setting TargetBall here gives the later collision check in Render
							// the enemy it measures against.
							WorldEngine.Instance.TargetBall = WorldEngine.Instance.MyGameBoard.EnemyManager.Patterns[0].Leader;
							/*El jugador se pone a seguir justamente el enemigo pattern*/
							WorldEngine.Instance.MyGameBoard.MyPlayer.FaceTargetTutorial(angle);
							break;
						}
						
						case ACTION_THROW_VERTICAL_TUTORIAL_AND_STOP_COLLISION_ENEMY:
						{
							BasicController.Instance.DispatchBasicEvent(WorldEngine.EVENT_ALLOW_INTERACTION, true);
							break;
						}	
						
						case ACTION_START_BOARD:
						{
							WorldEngine.Instance.MyGameBoard.StartBoard(true);
							break;
						}
						case ACTION_TRAVELLING_TO_MICHAEL:
						{
							/*Ponemos la camara para apuntar a la jaula*/
							WorldEngine.Instance.MyCamera.FixCamera(m_michael.transform.position);
							
							// This action finishes in one step: the camera is fixed on the object
							// and both the object and the action are cleared.
							m_michael = null;
							m_action = null;
							break;
						}
						case ACTION_TRAVELLING_BACK:
						{
							/*Muestro al jugador al resto del tablero*/
							WorldEngine.Instance.MyCamera.FollowPlayer(false);
							break;
						}
						case ACTION_SHOW_FACING_BUTTONS:
						{
							break;
						}
					}
				}
			}
			RenderShadow();
			int frameMargin=1;
			int portraitMargin=5;
			// The box is drawn first, then a frame and a portrait square of side m_heightDialog at
			// each end, with the speaking window's frame highlighted; portraits are inset 5 pixels
			// on each side.
			GUI.DrawTexture(new Rect(m_xIni, m_yIni, m_widthDialog, m_heightDialog), m_baseDialog);
			if(m_windowTexture1 != null)
			{
				if(m_active == 1)
				{
					GUI.DrawTexture(new Rect(m_xIni+frameMargin, m_yIni+frameMargin, m_heightDialog-frameMargin*2, m_heightDialog-frameMargin*2), m_selectedCharacter);
				}
				else
				{
					GUI.DrawTexture(new Rect(m_xIni+frameMargin*2, m_yIni+frameMargin*2, m_heightDialog-frameMargin*2, m_heightDialog-frameMargin*2), m_baseCharacter);
				}
				GUI.DrawTexture(new Rect(
					m_xIni+portraitMargin, 
					m_yIni+portraitMargin, 
					m_heightDialog-2*portraitMargin, 
					m_heightDialog-2*portraitMargin), 
					m_windowTexture1);
			}
			if(m_windowTexture2 != null)
			{
				if(m_active == 2)
				{
					GUI.DrawTexture(new Rect(m_xIni+m_widthDialog-m_heightDialog+frameMargin, m_yIni+frameMargin, m_heightDialog-frameMargin*2, m_heightDialog-frameMargin*2), m_selectedCharacter);
				}
				else
				{
					GUI.DrawTexture(new Rect(m_xIni+m_widthDialog-m_heightDialog+frameMargin, m_yIni+frameMargin, m_heightDialog-frameMargin*2, m_heightDialog-frameMargin*2), m_baseCharacter);
				}
				GUI.DrawTexture(new Rect(
					m_xIni+m_widthDialog-m_heightDialog+portraitMargin, 
					m_yIni+portraitMargin, 
					m_heightDialog-2*portraitMargin, 
					m_heightDialog-2*portraitMargin), 
					m_windowTexture2);
			}
			
			// Text sits between the two portrait squares, pushed down by half the micro text
			// height.
			Rect position=new Rect(m_xIni+m_heightDialog, m_yIni+WorldEngine.Instance.HeightTextMicro/2, m_widthDialog-2*m_heightDialog, m_heightDialog);
			FontsBitmaps.TexturedGUITextArea (position, m_text, WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeTextMicro, FontsBitmaps.ALIGN_LEFT, Color.yellow);
			// NEXT and SKIP are left out while an action is running, so actions advance only
			// through events, the collision check or their own input.
			if(m_counter < m_dialogs.Count && m_dialogs[m_counter].Buttons && m_action == null)
			{
				RenderButtons();
			}
			
			/*Llamo a la acción necesaria si es que ha llegado el momento*/
			if(m_action != null)
			{
				RenderAction();
			}
			
			break;
		}
		
		case STATE_NULL:
		{
			break;
		}
		}	
	}
}
/// <summary>
/// One dialog line parsed from an XML element; window, character, face, sound and next are
/// required, and a missing attribute or a non-integer value throws here.
/// </summary>
public class DialogEntry
{
	public readonly string[] CHARACTERS={"PROTA", "DOCTOR", "SURVIVOR", "ZOMBIE", "MICHAEL"};
	public readonly string[] FACES={"NORMAL", "ANGRY", "FUNNY"};
	public int Window;
	public string Character;
	public string Face;
	public int Sound;
	public int Next;
	public string Text;
	public string Action;
	public string Align;
	public bool Shadow;
	public bool Buttons;
	public DialogEntry(XmlNode dataXML)
	{
		Window=int.Parse(dataXML.Attributes["window"].Value);
		Character=dataXML.Attributes["character"].Value;
		Face=dataXML.Attributes["face"].Value;
		Sound=int.Parse(dataXML.Attributes["sound"].Value);
		Next=int.Parse(dataXML.Attributes["next"].Value);
		// Text is upper-cased, so entry text is always drawn in capitals.
		Text=dataXML.InnerText.ToUpper();
		Action=(dataXML.Attributes["action"]!=null)?dataXML.Attributes["action"].Value:string.Empty;
		Align=(dataXML.Attributes["align"]!=null)?dataXML.Attributes["align"].Value:string.Empty;
		// Shadow and Buttons are on by default; an entry turns either one off just by having the
		// attribute, whatever its value.
		Shadow=(dataXML.Attributes["shadow"]==null);
		Buttons=(dataXML.Attributes["buttons"]==null);
	}
}
