/*
 * Central game controller for the play scene: a singleton state machine built on StateManager that
 * drives loading, shop, presentation, dialog, level-up, play, freeze, pause, win, lose and
 * scene-exit phases. Update runs the base Logic and then the block for the current state, where
 * work guarded by m_iterator == 1 is the entry step and the rest ticks the camera and game board
 * each frame. OnGUI draws loading text, hints and dialogs for the same state ids. The finger
 * handlers turn touches into player rotation, aiming and throwing, using the bottom third of the
 * screen to arm a throw, and rebroadcast positions through the FingerDown, FingerMove and FingerUp
 * events. Four AudioSources on this object carry the melodies and one-shot effects, each gated by
 * Global.Sound, and leaving the scene goes through ReleaseMemory, a garbage collection and a scene
 * load on successive steps.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Vectrosity;


/// <summary>
/// Gets its current state (m_state), per-state step counter (m_iterator) and timer (m_timeAcum)
/// from StateManager; ChangeState is overridden below so that leaving STATE_RUN also blocks touch
/// input.
/// </summary>
public class WorldEngine : StateManager
{
	/// <summary>
	/// Event names sent through BasicController.Instance; only EVENT_ALLOW_INTERACTION is handled
	/// here, and its first argument must be a bool.
	/// </summary>
	public const string EVENT_ALLOW_INTERACTION = "EVENT_ALLOW_INTERACTION";
	public const string EVENT_PRESS_DOWN		= "EVENT_PRESS_DOWN";
	public const string EVENT_MOVE_CAMERA		= "EVENT_MOVE_CAMERA";
	public const string EVENT_THROW_BALL		= "EVENT_THROW_BALL";
	public const string EVENT_ACTION_BALL		= "EVENT_ACTION_BALL";
	
	// synchronized with shopengine
	public const int	STATE_NULL 					= -1;					// NULL
	public const int	STATE_LOAD 					= 0;					// carga de los recursos en memoria
	public const int	STATE_UPGRADE 				= 1;					// tienda
	public const int	STATE_PRESENTATION 			= 2;					// cuento
	public const int	STATE_DIALOG				= 3;					// tutorial - mostrar dialogos
	public const int	STATE_LEVEL_UP				= 4;					// incremento de nivel
	public const int	STATE_RUN					= 5;					// juego
	public const int	STATE_QUIET					= 6;					// silencio
	public const int	STATE_WIN					= 7;					// panel de victoria
	public const int	STATE_LOSE					= 8;					// panel de derrota
	public const int	STATE_PAUSE					= 9;					// panel de pausa
	public const int	STATE_LOAD_MENU				= 10;					// carga de la escena principal (Menus)
	public const int	STATE_LOAD_GAME				= 11;					// carga de la escena reseteada (Engine)
	public const int	STATE_FREEZE				= 12;					// congelado, esperar a pulsar una tecla de accion
	public const int	STATE_GAME_END				= 14;					// juego terminado
	public const int	STATE_INTERSTITIAL			= 15;					// gestion del interstitial
	public const int	STATE_STORY					= 16;					// muestra la historia al comenzar el juego
	
	/// <summary>
	/// Reference text scale and line height for a 740 px tall screen; SetFontSizes scales them to
	/// the real screen, so SIZE_TEXT 2 becomes 1480 / Screen.height.
	/// </summary>
	public const float	SIZE_BIG_TEXT				= 1f;						
	public const float	HEIGHT_BIG_TEXT				= 61.27f;
	public const float	SIZE_TEXT					= 2f;						
	public const float	HEIGHT_TEXT					= 41.27f;
	public const float	SIZE_TEXT_SMALL				= 2.5f;						
	public const float	HEIGHT_TEXT_SMALL			= 33.02f;
	public const float	SIZE_TEXT_TINY				= 4f;						
	public const float	HEIGHT_TEXT_TINY			= 20.63f;
	public const float	SIZE_TEXT_MICRO				= 5f;						
	public const float	HEIGHT_TEXT_MICRO			= 16.71f;			

	/// <summary>
	/// Cached singleton reference, filled lazily by Instance.
	/// </summary>
	private static WorldEngine	_instance;
	public 	Font				Font1;
	public 	Font				FontWhite;
	public  GUISkin				m_skin;
	public  GUISkin				m_skinBigButtons;
	public	GameObject			textWorld;
	/// <summary>
	/// levelsData is indexed by Global.Level outside survival mode, so its length also marks the
	/// last level for NextLevel, ExitToMenuAfterWin and CheckGameEnd.
	/// </summary>
	public	GameObject[] 		levels;
	public	TextAsset[]			levelsData;
	public	TextAsset			levelSurvival;
	public 	GameObject 			dialog;
	public	GameObject[]		balls;
	public	GameObject[]		ballsThree;
	public	GameObject			floorSea;
	public	GameObject			screenInterface;
	public	GameObject			screenUpgrade;
	public	GameObject			screenWin;
	public	GameObject			screenLose;
	public	GameObject			screenPresentation;
	public	GameObject			screenPause;
	public	GameObject 			screenGameEnd;
	public	GameObject			arrow;
	public	GameObject			mainPlayer;
	public	GameObject[]		mainEnemies;
	public	GameObject			mainSurvivor;
	public 	GameObject			mainMine;
	public	GameObject			mainShadow;
	public	GameObject			mainHeart;
	public	GameObject			mainHeartHalf;
	public	GameObject			lightAmbient;
	public	GameObject			explodePlayer;
	public	GameObject			explodeEnemy;
	public	GameObject			explodeBall;
	public  Texture2D			backgroundGame;
	public  Texture2D			storyOfTheGame;
	public	Texture2D			m_black;
	public  GameObject			ballNormalExplosionFX;
	public  GameObject			ballNuclearExplosionFX;
	public  GameObject			ballIceExplosionFX;
	public  GameObject			ballThreeExplosionFX;
	public	GameObject			ballGuidedExplosionFX;
	public  GameObject			survivorExplosionFX;
	
	public 	AudioClip			gameMelodyWin;
	public 	AudioClip			gameMelodyLose;
	public 	AudioClip			gameFxSelection;
	public 	AudioClip			gameFxExplosion;
	public 	AudioClip			gameFxStrike;
	public 	AudioClip			gameFxDiePlayer;
	public 	AudioClip			gameFxSurvivor;
	public 	AudioClip			gameFxPrize_MiniStrike;
	public 	AudioClip			gameFxPrize_Strike;
	public 	AudioClip			gameFxPrize_MegaStrike;
	public  AudioClip			gameFxPrize_UltraStrike;
	
	public  Texture2D			m_mousePress;
	public  Texture2D			m_mouseDrag;
	public 	Texture2D			m_mouseRelease;
	public  Texture2D			m_mouseMove;
	public	Texture2D			m_pressArrowLeft;
	public  Texture2D			m_pressArrowRight;
	public  GameObject			iceCube;
	
	// Screens
	private	GameObject			m_interface;
	/// <summary>
	/// Runtime instances of the screen prefabs above; ReleaseMemory destroys whichever are still
	/// set.
	/// </summary>
	private	GameObject			m_screenUpgrade;
	private	GameObject			m_screenWin;
	private	GameObject			m_screenLose;
	private	GameObject			m_screenPresentation;
	private	GameObject			m_screenPause;
	private	GameObject			m_screenGameEnd;
		
	// Logic Objects
	private CCamera 			m_camera;
	private	GameBoard			m_gameboard;
	private Dialog				m_dialogEngine;
	private cInterface 			m_linterface;
	/// <summary>
	/// Gate for touch handling: set by EVENT_ALLOW_INTERACTION and on entering STATE_RUN, and
	/// cleared by every ChangeState to any other state.
	/// </summary>
	private bool				m_interaction;
	
	// Logic Variables
	private bool				previousStateSound;
	private int 				m_lastCycleMiliseconds = -1;
	/// <summary>
	/// Countdown in milliseconds, reduced by UpdateTotalTime during STATE_RUN; the starting
	/// 10000000 ms shows as 166:40 in GetTotalTime.
	/// </summary>
	private int					m_totalTime = 10000000;
	private	int					m_timeDif;
	/// <summary>
	/// When true the finger handlers still forward positions through the events but skip movement,
	/// aiming and throwing.
	/// </summary>
	private	bool				m_disableInteraction;
	
	/// <summary>
	/// Ball type ids from BallManager, -1 meaning none; BallThrown copies BallSelected when a throw
	/// is released.
	/// </summary>
	private	int					m_ballSelected = -1;
	private	int					m_ballThrown = -1;
	private int					m_ballDamage = -1;
	
	/// <summary>
	/// Raised by the finger handlers with the touch point flipped to a top-left origin
	/// (Screen.height minus y), the coordinate system GUI drawing uses.
	/// </summary>
	public	event FingerDownEventHandler	FingerDown;
	public	event FingerMoveEventHandler	FingerMove;
	public	event FingerUpEventHandler		FingerUp;
	
	/// <summary>
	/// Raw positions as received from the gesture events, still with a bottom-left origin.
	/// </summary>
	private Vector2				m_fingerDownPosition = Vector2.zero;
	private Vector2				m_fingermovePosition = Vector2.zero;
	private Vector2				m_fingerupPosition = Vector2.zero;
	
	private GameObject			m_targetBall;
	private Vector3				m_goalCollisionPoint;
	
	/// <summary>
	/// True while an armed throw is dragged over a raycast hit above the throw area; cleared when
	/// the finger moves back into the bottom third or lifts.
	/// </summary>
	private bool				m_pressForThrowBall;

	/// <summary>
	/// Resolution-dependent scale and height pairs filled by SetFontSizes and exposed through the
	/// Size and Height properties.
	/// </summary>
	private float				m_sizeBigText;
	private float				m_heightBigText;
	private float				m_sizeText;
	private float				m_heightText;
	private float				m_sizeTextSmall;
	private float				m_heightTextSmall;
	private float				m_sizeTextTiny;
	private float				m_heightTextTiny;
	private float				m_sizeTextMicro;
	private float				m_heightTextMicro;

	private	int					idCurrentSound = -1;
	
	private	bool				m_isPressedFinger;
	
	// AUDIO
	private	AudioSource			audio1;
	private	AudioSource			audio2;
	private	AudioSource			audio3;
	private	AudioSource			audio4;
	/// <summary>
	/// Whether the game melody is meant to be playing; StartGameX uses it to choose between
	/// restarting the melody and only restoring its volume.
	/// </summary>
	private	bool				m_playingMelodyGame;
	
	
	// MOVEMENT OF THE BALL
	private Vector2				m_anchorMove;
	/// <summary>
	/// Set when a press starts above the throw area in player mode; m_anchorMove keeps the last
	/// drag position so each move adds only the change to the player's rotation.
	/// </summary>
	private bool				m_activeMove;
	
	// MODE BALL
	private Vector2				m_anchorModeBall;
	/// <summary>
	/// Recorded when a press lands above the throw area while the camera follows a normal or big
	/// ball.
	/// </summary>
	private bool				m_activeModeBall;
	
	// THROW BALL
	private Vector3				m_targetThrow;
	/// <summary>
	/// Armed when a press starts in the bottom third; m_targetThrow takes the raycast hit while
	/// dragging and is the shot target on release.
	/// </summary>
	private bool				m_activeThrow;
	
	// TRAJECTORY
	private VectorLine			m_myTrajectory;
	
	// GUIDED BALL
    private List<Enemy>			m_myTargetedEnemies;
    
    // ADVERTISING SHOW ACTION BALLS
    private	float				m_timeAcumShowPressForAction;
    
	/// <summary>
	/// Enters STATE_LOAD on construction; Start enters it again after wiring audio and events.
	/// </summary>
	private WorldEngine()
	{
		ChangeState( STATE_LOAD );
	}

	/// <summary>
	/// Returns the scene's WorldEngine, searching the scene graph on first use and creating a new
	/// GameObject with the component only when none is found; later calls return the cached
	/// reference.
	/// </summary>
	public static WorldEngine Instance
	{
		get
		{
			if( !_instance )
			{
				// check if an WorldEngine is already available in the scene graph
				_instance = FindObjectOfType(typeof(WorldEngine)) as WorldEngine;
	      		
				// nope, create a new one
				if( !_instance )
				{
					var obj = new GameObject();
					obj.name = "WorldEngine";

					_instance = obj.AddComponent(typeof(WorldEngine)) as WorldEngine;
				}
			}

			return _instance;
		}
	}

	////////////////////////////////////////////////////////////////////
	// 
	// Access properties
	//
	public CCamera MyCamera
	{
		get { return m_camera;	}
	}

	public GameBoard MyGameBoard
	{
		get { return m_gameboard; }
	}

	public cInterface MyInterface
	{
		get { return m_linterface; }
	}

	public int TimeDif
	{
		get { return m_timeDif; }
	}

	public int TotalTime
	{
		get 
		{
			return m_totalTime;
		}
		set 
		{
			m_totalTime = value;
		}
	}
	
	public Vector2 FingerDownPosition
	{ 
		get { return m_fingerDownPosition; }
	}

	public Vector2 FingerMovePosition
	{ 
		get { return m_fingermovePosition; }
	}

	public Vector2 FingerUpPosition
	{ 
		get { return m_fingerupPosition; }
	}
	
	public bool DisableInteraction
	{
		get { return m_disableInteraction; }
		set { m_disableInteraction = value; }
	}
	
	public int BallSelected
	{
		get { return m_ballSelected; }
		set 
		{
			m_ballSelected = value; 
			
			// In the 3-strikes mode, setting the value may open a tutorial dialog at once, which
			// stops the board and enters STATE_DIALOG; other modes and other ball types only store
			// the value.
			if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
			{
				switch( m_ballSelected )
				{
					case BallManager.BALL_EXPLODE:
					case BallManager.BALL_THREE:
						if( BallManager.Instance.TutorialBallExtra() )
						{
							// add a sprice as we'll use a ball that player hasn't (so the balls thrown don't subtract
							// from the player pool. He is using a reserved one.
							BallManager.Instance.AmountBalls[m_ballSelected] = BallManager.Instance.AmountBalls[m_ballSelected] + 1;
							
							// show a dialog that represents the action of selecting the ball!
							StartDialogBallExtra();
						}
						break;

					case BallManager.BALL_GUIDED:
						if( BallManager.Instance.TutorialBallGuided() )
						{
							StartDialogBallGuided();
						}
						break;
				}
			}
		}
	}

	public int BallDamage
	{
		get { return m_ballDamage; }
		set { m_ballDamage = value; }
	}

	public int BallThrown
	{
		get { return m_ballThrown; }
		set { m_ballThrown = value; }
	}

	public float SizeText
	{ 
		get { return m_sizeText; }
	}

	public float HeightText
	{ 
		get { return m_heightText; }
	}
	
	public float SizeTextSmall
	{ 
		get { return m_sizeTextSmall; }
	}

	public float HeightTextSmall
	{ 
		get { return m_heightTextSmall; }
	}
	
	public float SizeTextTiny
	{ 
		get { return m_sizeTextTiny; }
	}

	public float HeightTextTiny
	{ 
		get { return m_heightTextTiny; }
	}

	public float SizeTextMicro
	{ 
		get { return m_sizeTextMicro; }
	}

	public float HeightTextMicro
	{ 
		get { return m_heightTextMicro; }
	}
	
	public GameObject TargetBall
	{
		get { return m_targetBall; }
		set { m_targetBall = value; }
	}
	
	public Vector3 GoalCollisionPoint
	{
		get { return m_goalCollisionPoint; }
	}
	
	public bool PressForThrowBall
	{
		get { return m_pressForThrowBall; }
	}
	
	public Dialog DialogEngine
	{
		get { return m_dialogEngine; }
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	void Start() 
	{
		// Audio
		AudioSource[] asources = GetComponents<AudioSource>();
		// Needs at least four AudioSource components on this GameObject; their order in the
		// component list decides which source plays which melody.
		audio1 = asources[0];
		audio2 = asources[1];
		audio3 = asources[2];
		audio4 = asources[3];
		
		// EVENTS
		BasicController.Instance.BasicEvent += new BasicEventHandler( OnBasicEvent );
	
		// The BasicController subscription above is made before STATE_LOAD, so
		// EVENT_ALLOW_INTERACTION is handled from the start.
		ChangeState( STATE_LOAD );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	private void OnBasicEvent( string _nameEvent, params object[] _list )
	{
		// The first argument is cast to bool and becomes the touch gate; any other event name is
		// ignored.
		if( _nameEvent == EVENT_ALLOW_INTERACTION )
		{
			m_interaction = (bool)_list[0];
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void StopAllSounds()
	{
		// The game melody is muted rather than stopped, so PlaySoundMelodyGame can bring it back
		// at its current position; the other three sources are stopped outright.
		m_playingMelodyGame = false;
		audio1.volume = 0;
		audio2.Stop();
		audio3.Stop();
		audio4.Stop();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void UpdateStateSound()
	{
		// Applies a change of Global.Sound: off silences every source, on brings the game melody
		// back.
		if( Global.Sound == false )
		{
			StopAllSounds();
		}
		else
		{
			PlaySoundMelodyGame();
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundMelodyGame()
	{
		// Starts audio1 only when it is not already playing, then sets its volume from
		// Global.Sound, so repeated calls never restart the tune.
		m_playingMelodyGame = true;
		if( audio1.isPlaying == false )
		{
			audio1.Play();
		}
			
		if( Global.Sound == true )
		{
			audio1.volume = 1;
		}
		else
		{
			audio1.volume = 0;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundMelodyShop()
	{
		if( Global.Sound == false )
			return;
			
		audio2.Play();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundMelodyDialog()
	{
		if( Global.Sound == false )
			return;
			
		audio3.Play();
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundMelodyWin()
	{
		// The win and lose tunes stop every melody first and then play once on audio4, the source
		// the effects also use.
		if( Global.Sound == false )
			return;
			
		StopAllSounds();	
		audio4.PlayOneShot( gameMelodyWin );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundMelodyLose()
	{
		if( Global.Sound == false )
			return;

		StopAllSounds();		
		audio4.PlayOneShot( gameMelodyLose );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxSelection()
	{
		// Each effect plays as a one-shot on audio4, so several can overlap, and each method
		// returns at once when Global.Sound is off.
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxSelection );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxStrike()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxStrike );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxDiePlayer()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxDiePlayer );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxExplosion()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxExplosion );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxSurvivor()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxSurvivor );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxPrize_MiniStrike()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxPrize_MiniStrike );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxPrize_Strike()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxPrize_Strike );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxPrize_MegaStrike()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxPrize_MegaStrike );
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public void PlaySoundFxPrize_UltraStrike()
	{
		if( Global.Sound == false )
			return;
			
		audio4.PlayOneShot( gameFxPrize_UltraStrike );
	}
	////////////////////////////////////////////////////////////////////////////////////////////////
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	private void Destroy()
	{
		//Destroying this object is problematic. It is the main controller of the game.
	}

	public bool GameIsRunning()
	{
		return ( m_state == STATE_RUN );
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	private void UpdateTotalTime()
	{
		// Subtracts the frame time in whole milliseconds, fraction dropped; at 60 fps
		// Time.deltaTime is about 0.0167 s, so about 16 ms per frame.
		TotalTime -=  (int) ( Time.deltaTime * 1000); 
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public string GetTotalTime()
	{
		// Integer division truncates before Math.Floor runs. Example: TotalTime 125400 gives 125
		// seconds, then 2 minutes and 5 seconds, returned as "02:05".
		int totalSeconds = (int)Math.Floor( (double)( TotalTime / 1000 ) );
		int minutes = (int)Math.Floor( (double)( totalSeconds / 60 ) );
		int seconds = totalSeconds - (minutes * 60);
		
		// Values below ten get a leading zero; minutes above 99 print all their digits.
		string ret_min = ( minutes < 10 ? "0" : string.Empty ) + minutes ;
		string ret_seg;
		if( seconds < 10 )
		{
			ret_seg = "0" + seconds;
		}
		else
		{
			ret_seg = string.Empty + seconds;
		}
		
		return ret_min + ":" + ret_seg;
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
    private void PushTargetEnemy( GameObject _enemy )
    { 
    	// Only objects tagged "enemy" qualify, and Count > 9 caps the list at ten, matching the
    	// "SELECT n TARGETS" counter in OnGUI, which shows 10 minus the count.
    	if( _enemy.tag != "enemy" )
    		return;
    	
    	// if we achieve the 10 enemies target we are done with selecting!
		if( m_myTargetedEnemies.Count > 9 )
			return;

		// check that we don't have it already targeted		
		Enemy enemyTarget = _enemy.GetComponent("Enemy") as Enemy;
		// Linear scan that rejects an enemy already listed, so each enemy is marked and queued
		// once.
		for( int i=0;i< m_myTargetedEnemies.Count ; i++ )
		{
			Enemy target = m_myTargetedEnemies[i];
			if( target == enemyTarget )
				return;
		}
		
		// Appending keeps targets in the order they were picked, which is the order PopTargetEnemy
		// hands them out.
		enemyTarget.SetTargeted( true );
    	m_myTargetedEnemies.Add( enemyTarget );
    }
	
	////////////////////////////////////////////////////////////////////////////////////////////////
    private void SelectTargetEnemy( float _x, float _z )
    { 
    	// Looks up the enemy close to the raycast hit using only its x and z; when none is close,
    	// nothing is added.
    	GameObject enemy = MyGameBoard.EnemyManager.GetCloseEnemy( _x, _z );

		if( enemy != null )
    		PushTargetEnemy( enemy );
    }

	////////////////////////////////////////////////////////////////////////////////////////////////
    public Enemy PopTargetEnemy()
    { 
		// we must remove it from the array and provide the enemy that has been hit!
		Enemy enemy = null;
		// Removes and returns the oldest target, first in first out; returns null once the list is
		// empty.
		if( m_myTargetedEnemies.Count > 0 )
		{
			enemy = m_myTargetedEnemies[0];
			m_myTargetedEnemies.RemoveAt( 0 );	
		}
    	return enemy;
    }

	////////////////////////////////////////////////////////////////////////////////////////////////
    public float AreaThrow()
    { 
    	// One third of the screen height in pixels, integer-divided: 1080 px gives 360. Touch y
    	// counts from the bottom, so y above this value is the upper two thirds and y below it is
    	// the bottom third where a throw is armed.
    	return ( 1 * Screen.height / 3 );
    }
    
    ////////////////////////////////////////////////////////////////////////////////////////////////
	private void OnFingerDown( FingerDownEvent eventfinger )
	{
		// Si no hay interaccion, fuera
		if( m_interaction == false )
			return;
			
		// Marks a press for OnOverAreaPress; OnFingerUp clears it.
		m_isPressedFinger = true;
			
		// let others know what's up
		m_fingerDownPosition = eventfinger.Position;
		
		// Convert point to common coordinates
		Vector2 pointFingerDown = new Vector2( m_fingerDownPosition.x, Screen.height - m_fingerDownPosition.y );
		// Listeners get the top-left-origin point: on a 1080 px tall screen a press at y 100 is
		// passed as y 980.
		FingerDown( pointFingerDown );
		
		BasicController.Instance.DispatchBasicEvent( EVENT_PRESS_DOWN );
		
		// Press for move the ball up on jump
		if( m_camera.Mode != CCamera.MODE_PLAYER )
		{
			// With the camera away from the player and a ball in flight, a press triggers the
			// ball's action. In STATE_FREEZE it also restarts the board, moves to STATE_DIALOG and
			// broadcasts EVENT_ACTION_BALL; in STATE_DIALOG the press does nothing; in other
			// states the action is applied alone.
			if( MyGameBoard.MyBall != null && MyGameBoard.MyBall.State == Ball.STATE_FLY )
			{
				if( m_state == STATE_FREEZE )
				{
					MyGameBoard.MyBall.ApplyAction();
					
					m_gameboard.StartBoard( false );
					ChangeState( STATE_DIALOG );
					
					// Big explosion allow to change from Presentation to Dialog
					BasicController.Instance.DispatchBasicEvent( EVENT_ACTION_BALL );
				}
				else if( m_state != STATE_DIALOG )
				{
					MyGameBoard.MyBall.ApplyAction();
				}
			}
		}
		
		// Pressed in area throw?
		if( m_camera.Mode == CCamera.MODE_BALL )
		{
			// Only normal and big balls record a ball-mode anchor, and only for presses above the
			// throw area.
			if( MyGameBoard.MyBall.Type == BallManager.BALL_NORMAL || MyGameBoard.MyBall.Type == BallManager.BALL_BIG )
			{
				if( eventfinger.Position.y > AreaThrow() )
				{
					m_anchorModeBall = new Vector2( eventfinger.Position.x, eventfinger.Position.y );
					m_activeModeBall = true;
				}
			}
		}
		
		// Everything below changes aiming or movement, so it is skipped when interaction is
		// disabled or the camera is not following the player.
		if( m_disableInteraction == true )
			return;
		
		// Movement Ball if we are in Player Mode
		if( m_camera.Mode != CCamera.MODE_PLAYER )
			return;
		
		// Each new press in player mode starts an empty target list, so guided-ball targets never
		// carry over between throws; this must come before a throw is armed, because OnGUI reads
		// the list's Count while m_activeThrow is true.
		m_myTargetedEnemies = new List<Enemy>();
		
		switch( m_state )
		{
			case STATE_DIALOG:
			case STATE_RUN:
			
				// A press above the throw area starts rotating the player; a press inside it arms
				// a throw with a zero target until the drag supplies one.
				if( eventfinger.Position.y > AreaThrow() )
				{
					m_anchorMove = new Vector2( eventfinger.Position.x, eventfinger.Position.y );
					m_activeMove = true;
				}
				else
				{
					m_targetThrow = new Vector3( 0, 0, 0 );
					m_activeThrow = true;
				}
				break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	private void OnOverAreaPress()
    {
		if( m_isPressedFinger == false )
			return;
		
		if( Global.Level == Global.LEVEL_TUTORIAL && m_state == STATE_RUN ) // only appears on tutorial level
		{
			if( m_camera.Mode != CCamera.MODE_PLAYER )
				return;
			
			// Pointer flipped to a top-left origin for GUI.DrawTexture; icons are centered on it,
			// one tenth of the screen height on a side.
			Vector2 myP = new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y );
			int fsize = Screen.height / 10;
			
			// With no drag running, the icon shows what a press would do here: the press icon in
			// the bottom third, the move icon above it. During a drag the bottom third shows a
			// larger drag icon, one eighth of the height, and above it the release icon while a
			// throw is armed or the move icon while rotating.
			if( m_activeMove == false && m_activeThrow == false )
			{
				if( Input.mousePosition.y < AreaThrow() )
					GUI.DrawTexture( new Rect( myP.x - fsize/2, myP.y - fsize/2,  fsize, fsize), m_mousePress );
				else
					GUI.DrawTexture( new Rect( myP.x - fsize/2, myP.y - fsize/2,  fsize, fsize), m_mouseMove );
			}
			else
			{
				// if in aim of shoot.. show the guerrilla..
				if( Input.mousePosition.y < AreaThrow() )
				{
					fsize = Screen.height / 8;
					GUI.DrawTexture( new Rect( myP.x - fsize/2, myP.y - fsize/2,  fsize, fsize), m_mouseDrag ); 
				}
				else
				{
					if( m_activeThrow == true )
						GUI.DrawTexture( new Rect( myP.x- fsize/2, myP.y - fsize/2,  fsize, fsize), m_mouseRelease );
					else
						GUI.DrawTexture( new Rect( myP.x- fsize/2, myP.y - fsize/2,  fsize, fsize), m_mouseMove );
				}
			}			
		}
    }
    
	////////////////////////////////////////////////////////////////////////////////////////////////
	private void OnFingerMove( FingerMotionEvent eventfinger )
	{
		// Si no hay interaccion, fuera
		if( m_interaction == false )
			return;
			
		m_fingermovePosition = eventfinger.Position;

		// Convert point to common coordinates
		Vector2 pointFingerMove = new Vector2( m_fingermovePosition.x, Screen.height - m_fingermovePosition.y );
		// Forwarded before the interaction and camera checks, so listeners see moves even when
		// aiming is disabled.
		FingerMove( pointFingerMove );
		
		if( m_disableInteraction == true )
			return;
		
		// Movement Ball if we are in Player Mode
		if( m_camera.Mode != CCamera.MODE_PLAYER )
			return;
			
		switch( m_state )
		{
			case STATE_DIALOG:
			case STATE_RUN:
		
				if( m_activeMove == true )
				{
					// Each move adds a tenth of the horizontal pixel change to the player's angle,
					// so dragging 50 px to the left adds 5, and the anchor follows the finger.
					// Sliding down into the bottom third ends the rotation until the next press.
					if( eventfinger.Position.y > AreaThrow() )
					{
						MyGameBoard.MyPlayer.RotationAngle += ( m_anchorMove.x - eventfinger.Position.x ) / 10;
						m_anchorMove.x = eventfinger.Position.x;
						m_anchorMove.y = eventfinger.Position.y;
					}
					else
					{
						m_activeMove = false;
					}
				}
				
				// Calculo de entrar en el area de throw ball!!!
				if( m_activeThrow == true )
				{
					// An armed throw aims only while the finger is above the throw area; moving
					// back into the bottom third clears the aim flag and any trajectory line.
					if( eventfinger.Position.y > AreaThrow() )
					{
						// The ray goes from the main camera through Input.mousePosition, and its
						// hit point becomes both the throw target and GoalCollisionPoint; a frame
						// with no hit leaves the previous target in place.
						Ray _ray;
						RaycastHit _hit;
						
						// Patchy way to determine the end posiiotn for the projectile.. cos its primordial that it ends were the crosshair just is...
						_ray = Camera.main.ScreenPointToRay( Input.mousePosition );
						_hit = new RaycastHit();
						if(Physics.Raycast(_ray, out _hit, Mathf.Infinity)) // hit anything?
						{			

							// remove old trajectory
							if( m_myTrajectory != null )
							{
								// Any earlier trajectory line is deactivated and dropped before
								// the new aim is stored.
								m_myTrajectory.active = false;
								m_myTrajectory = null;
							}

							// if added feature to target enemy..
							if(m_ballSelected == BallManager.BALL_GUIDED )
							{
								// For the guided ball each aimed point may add the enemy nearest
								// the hit to the target list, up to ten.
								SelectTargetEnemy( _hit.point.x, _hit.point.z );
							}

							Vector3[] points = new Vector3[2];
							points[0] = MyGameBoard.MyPlayer.Character.transform.position;

							m_targetThrow.x = _hit.point.x; m_targetThrow.y = _hit.point.y; m_targetThrow.z = _hit.point.z;

							m_goalCollisionPoint = new Vector3( _hit.point.x, _hit.point.y, _hit.point.z );
							
							m_pressForThrowBall = true;
							
						}
					
					}
					else
					{
						m_pressForThrowBall = false;
						// hide the trayectory!! as we are over red zone..
						if( m_myTrajectory != null )
					{
							m_myTrajectory.active = false;
							m_myTrajectory = null;
						}
					}
				}
				break;
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	private void OnFingerUp( FingerUpEvent eventfinger )
	{
		// Si no hay interaccion, fuera
		if( m_interaction == false )
			return;
			
		m_isPressedFinger = false;
		
		// let others know what's up
		m_fingerupPosition = eventfinger.Position;

		// Convert point to common coordinates
		Vector2 pointFingerUp = new Vector2( m_fingerupPosition.x, Screen.height - m_fingerupPosition.y );
		FingerUp( pointFingerUp );
		
		if( m_disableInteraction == true )
			return;
			
		// Ending a rotation drag broadcasts EVENT_MOVE_CAMERA.
		if( m_activeMove == true )
		{
			m_activeMove = false;
			BasicController.Instance.DispatchBasicEvent( EVENT_MOVE_CAMERA );
		}
		
		// Releasing above the throw area fires the selected ball at the last aimed point;
		// releasing inside the bottom third cancels. Either way the throw is disarmed and any
		// trajectory line hidden.
		if( m_activeThrow == true )
		{
			m_pressForThrowBall = false;
			
			if( eventfinger.Position.y > AreaThrow() )
			{
				// allow player to throw another ball..
				BallThrown = BallSelected;
				
				// The shot uses m_targetThrow, which keeps its zero value from the press if no
				// raycast hit happened during the drag.
				MyGameBoard.MyPlayer.ShootControlled( m_targetThrow, BallSelected );
				
				BasicController.Instance.DispatchBasicEvent( EVENT_THROW_BALL );
			}
			
			m_activeThrow = false;
			// hide the trayectory!! as we are over red zone..
			if( m_myTrajectory != null )
			{
					m_myTrajectory.active = false;
					m_myTrajectory = null;
				}
			
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
	// 
	// Api Game State Manager!
	//
	public void StartPresentation()
	{
		ChangeState( STATE_PRESENTATION );
	}
		
	/// <summary>
	/// Instantiates the in-game interface and selects the first ball slot before asking it for the
	/// level dialog, then halts the board and enters STATE_DIALOG. DialogLevel needs m_linterface,
	/// so when screenInterface is unset an interface must already be stored there.
	/// </summary>
	public void StartDialog()
    {
    	// Must be sure that the interface is rendered before the dialog
    	if( screenInterface != null )
		{
			m_interface = (GameObject)Instantiate( screenInterface );
			m_linterface = m_interface.GetComponent("cInterface") as cInterface;
			m_linterface.SlotsBalls.SetSelectedSlot( 0 );
		}
		
		m_linterface.DialogLevel();
		m_gameboard.StopBoard( false );
		ChangeState( STATE_DIALOG );
    }
    
	/// <summary>
	/// The ball tutorial dialogs use the same sequence: the interface opens the dialog, the board
	/// stops, and STATE_DIALOG waits in Update until the interface has no dialog left.
	/// </summary>
	public void StartDialogBallExtra()
    {
    	m_linterface.DialogBallExtra();
		m_gameboard.StopBoard( false );
		ChangeState( STATE_DIALOG );
    }
    
	public void StartDialogBallGuided()
    {
    	m_linterface.DialogBallGuided();
		m_gameboard.StopBoard( false );
		ChangeState( STATE_DIALOG );
    }
    
    /// <summary>
    /// Called from STATE_DIALOG once the interface dialog closes. If the game melody is not flagged
    /// as playing it is restarted, otherwise only its volume is restored. The 3-strikes mode
    /// resumes the board straight into STATE_RUN; other modes go through STATE_LEVEL_UP, which
    /// shows the level for two seconds first.
    /// </summary>
    public void StartGameX()
    {
    	if( m_playingMelodyGame == false )
    	{
	    	StopAllSounds();
			PlaySoundMelodyGame();
	    }
	    else
	    {
	    	audio1.volume = 1;
	    }
	    
	    if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
	    {
			m_gameboard.StartBoard( false );
			ChangeState( STATE_RUN );
	    }
	    else
	    {
	    	ChangeState( STATE_LEVEL_UP );
	    }
    }
	
	public void Freeze()
    {
    	ChangeState( STATE_FREEZE );
    }
	
	public void PauseGame()
    {
    	ChangeState( STATE_PAUSE );
    }

	/// <summary>
	/// Reverses the STATE_PAUSE entry step: removes the pause screen, restores the melody volume
	/// when sound is on, shows the interface again, then returns to STATE_RUN.
	/// </summary>
	public void ResumeGame()
    {
		if( m_screenPause != null )
		{
			Destroy( m_screenPause );
		}
			
		if( Global.Sound == true )
		{
    		audio1.volume = 1;
		}
		
    	m_interface.SetActive( true );
    	
    	ChangeState( STATE_RUN );
    }
	
	/// <summary>
	/// Repeated game-over or victory reports during the same ending leave the current state
	/// untouched.
	/// </summary>
	public void GameOver()
    {
    	if( m_state != STATE_LOSE )
    		ChangeState( STATE_LOSE );
    }
	
	public void VictoryX()
    {
    	if( m_state != STATE_WIN )
    		ChangeState( STATE_WIN );
    }
	
	/// <summary>
	/// In the 3-strikes mode the ball stock backed up in STATE_LOAD is restored before
	/// STATE_LOAD_GAME reloads the Engine scene.
	/// </summary>
	public void Retry()
    {
    	if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
    		BallManager.Instance.ResetLevelValues();
    	
		ChangeState( STATE_LOAD_GAME );
    }
	
    /// <summary>
    /// Raises Global.Level with no upper bound, banks this level's experience and saves the ball
    /// stock before loading the menu at the play map; CheckGameEnd calls it only while a next level
    /// exists.
    /// </summary>
    public void NextLevel()
    {
    	// Pasamos al siguiente nivel
    	Global.AskToGoToMenuState = MenusScript.STATE_MENU_PLAY;
    	Global.Level++;
		Global.Experience += GameLevelManager.Instance.Experience;
    	BallManager.Instance.Save();
    	
    	ChangeState( STATE_LOAD_MENU );
    }
    
    public void ExitToMenuAfterWin()
    {
    	// Pasamos al siguiente nivel
    	Global.AskToGoToMenuState = MenusScript.STATE_NULL;
    	// Advances only while another entry remains in levelsData, so the last level stays
    	// selected; the menu target ends as the main menu, replacing the value set just above.
    	if( Global.Level < levelsData.Length - 1 ) Global.Level++;
		Global.Experience += GameLevelManager.Instance.Experience;
    	BallManager.Instance.Save();
    	
		Global.AskToGoToMenuState = MenusScript.STATE_MENU_MAIN;
    	
    	ChangeState( STATE_LOAD_MENU );
    }
    
    public void ExitToMenuAndShowScores()
    {
    	Global.AskToGoToMenuState = MenusScript.STATE_MENU_HIGHSCORES;
    	ChangeState( STATE_LOAD_MENU );
    }
    
    public void ExitToMenuAndMap()
    {
    	Global.AskToGoToMenuState = MenusScript.STATE_MENU_PLAY;
    	ChangeState( STATE_LOAD_MENU );
    }
    
    /// <summary>
    /// Both exits discard the current level's ball changes with ResetLevelValues before loading the
    /// menu.
    /// </summary>
    public void ExitToGameModeSelection()
    {
		BallManager.Instance.ResetLevelValues();
    	Global.AskToGoToMenuState = MenusScript.STATE_MENU_GAME_MODE;
    	ChangeState( STATE_LOAD_MENU );
    }
    
    public void ExitToMenu()
    {
		BallManager.Instance.ResetLevelValues();
    	Global.AskToGoToMenuState = MenusScript.STATE_MENU_MAIN;
    	ChangeState( STATE_LOAD_MENU );
    }
    
    /// <summary>
    /// Moves survival play on by raising Global.Level and reloading the level data; a call while
    /// STATE_LEVEL_UP is already active is ignored, so one level-up raises the level once.
    /// </summary>
    public void NextLevelSurvival()
    {
    	if( m_state == STATE_LEVEL_UP )
    		return;

    	Global.Level++;
    	
    	GameLevelManager.Instance.LoadLevel();
    	
    	ChangeState( STATE_LEVEL_UP );
    }
    
	public void CheckGameEnd()
    {
		// Not the last level: continue through NextLevel. Last level: ExitToMenu sets the main
		// menu as target and the next line replaces it with the credits, so these two lines must
		// stay in this order; both run before STATE_LOAD_MENU reaches its scene load on a later
		// step.
		if( Global.Level < levelsData.Length - 1 )
		{
			NextLevel();
		}
		else
		{
	    	ExitToMenu();
    		Global.AskToGoToMenuState = MenusScript.STATE_MAIN_CREDITS;
		}
    }
    ///////////////////////////////////////////////////////////////////////////
    
    private void SetFontSizes()
    {
   		// Scales shrink as the screen grows and heights grow with it, both relative to a 740 px
   		// tall screen; each numerator is 740 times the matching SIZE constant. On a 1480 px screen
   		// m_sizeBigText is 0.5 and m_heightBigText is 122.54.
   		m_sizeBigText = 740.0f 	/ Screen.height;
   		m_heightBigText = 	HEIGHT_BIG_TEXT * Screen.height / 740.0f;
    		
		m_sizeText = 1480.0f 	/ Screen.height;
		m_heightText = 		HEIGHT_TEXT * Screen.height / 740.0f;
		
		m_sizeTextSmall = 1850.0f 	/ Screen.height;
		m_heightTextSmall = 	HEIGHT_TEXT_SMALL * Screen.height / 740.0f;
		
		m_sizeTextTiny = 2960.0f 	/ Screen.height;
    		m_heightTextTiny = 	HEIGHT_TEXT_TINY * Screen.height / 740.0f;

		m_sizeTextMicro = 3700.0f 	/ Screen.height;
    		m_heightTextMicro = 	HEIGHT_TEXT_MICRO * Screen.height / 740.0f;
    }

    ////////////////////////////////////////////////////////////////////////////////////////////////
	private	void DrawLoading()
	{
		// Black fill first, then the scaled background over it, then "LOADING..." in a box four
		// fifths of the screen wide, centered horizontally and a quarter of the way down, with the
		// text centered vertically in a box one tenth of the screen tall.
		GUI.skin = m_skin;

		// background is black
		GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), m_black );
		
		Global.DrawScaled( new Rect( 0, 0, Screen.width, Screen.height ), backgroundGame );
		
		int fsizeText = Screen.height / 10;
		int statrW = 4 * Screen.width / 5;
		int posW = ( Screen.width - statrW ) / 2;
		int posH = Screen.height / 4;
		
		FontsBitmaps.TexturedGUILabel( new Rect( posW, posH + ( fsizeText - HeightText ) / 2, statrW, fsizeText ), "LOADING...", Font1, SizeText, FontsBitmaps.ALIGN_LEFT );
	}

    ////////////////////////////////////////////////////////////////////////////////////////////////
	private	void DrawLevelUp()
	{
		GUI.skin = m_skin;

		int fsizeText = Screen.height / 10;
		int statrW = 2 * Screen.width / 4;
		int posW = ( Screen.width - statrW ) / 2;
		// Centers the label vertically with room for two big-text lines; Global.Level counts from
		// zero, so level 0 shows as "LEVEL 1".
		int posH = (int)( ( Screen.height - ( 2 * m_heightBigText ) ) / 2 );
		
		FontsBitmaps.TexturedGUILabel( new Rect( posW, posH, statrW, m_heightBigText ), "LEVEL " + ( Global.Level + 1 ), Font1, m_sizeBigText, FontsBitmaps.ALIGN_LEFT );
	}

    ////////////////////////////////////////////////////////////////////////////////////////////////
	public void DialogSurvivor()
    {
		// The same stop-and-dialog sequence as the ball tutorials, for the survivor dialog.
		m_linterface.DialogSurvivor();
		m_gameboard.StopBoard( false );
		ChangeState( STATE_DIALOG );
    }
    
    ////////////////////////////////////////////////////////////////////////////////////////////////
	private	void ShowBanner()
	{
		if( Global.AdvertisingSpace > 0 )
		{
		}
	}
	
	
    ////////////////////////////////////////////////////////////////////////////////////////////////
	private	void RenderDialogEngine()
	{
		// Renders the shop or end-level dialog on each GUI pass and, once it reports finished,
		// destroys its GameObject, calls its own Destroy and clears the field so DialogShop can
		// create another.
		if( m_dialogEngine != null )
		{
			m_dialogEngine.Render();
			
			if( m_dialogEngine.HasFinished() == true )
			{
				DestroyObject( m_dialogEngine.gameObject );
				m_dialogEngine.Destroy();
				m_dialogEngine = null;
			}
		}
	}
	
    ////////////////////////////////////////////////////////////////////////////////////////////////
	void OnGUI() 
	{
		// Drawing follows the same state ids as Update; states without a case draw nothing here.
		switch( m_state )
		{
			case STATE_LOAD:
				
				DrawLoading();
				
				break;

			case STATE_STORY:
				
				// Full-screen story image plus a Next button at the bottom right, one third of the
				// width by one tenth of the height with a 5 px margin; the button has no caption
				// and the bitmap-font label is drawn over it. Pressing it goes to
				// STATE_PRESENTATION.
				Global.DrawScaled( new Rect( 0, 0, Screen.width, Screen.height ), storyOfTheGame );
				
				GUI.skin = m_skinBigButtons;
				
				int bw = Screen.width / 3;
				int bh = Screen.height / 10;
				Rect BRect = new Rect( Screen.width - bw - 5, Screen.height - bh - 5, bw, bh );
    			if( GUI.Button( BRect, string.Empty ) )
				{
    				ChangeState( STATE_PRESENTATION );
				}
				
				FontsBitmaps.TexturedGUILabel( new Rect( BRect.x, BRect.y + ( BRect.height - WorldEngine.Instance.HeightTextSmall ) / 2, BRect.width, BRect.height ), "NEXT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_LEFT );
				
				break;
				
			case STATE_PRESENTATION:
			case STATE_DIALOG:
			case STATE_RUN:

				// if pressed in game..				
				OnOverAreaPress();
				
				ShowBanner();
				
				// Flechas para indicar que el dialogo se puede finalizar
				if( m_camera.Mode != CCamera.MODE_PLAYER )
				{
					// With the camera following a flying explode, three or nuclear ball, a pulsing
					// press icon at the right edge shows that a press will trigger the ball's
					// action.
					if( MyGameBoard.MyBall != null && MyGameBoard.MyBall.State == Ball.STATE_FLY )
					{
						if( MyGameBoard.MyBall.Type == BallManager.BALL_EXPLODE || 
							MyGameBoard.MyBall.Type == BallManager.BALL_THREE || 
							MyGameBoard.MyBall.Type == BallManager.BALL_NUCLEAR )
						{
							// While the interface has a dialog open, OnGUI returns here and draws
							// nothing more on this pass.
							if( m_linterface.MyDialog != null )
								return;	
								
							int fsize = Screen.height / 5;
							
							// Pulse cycle: the icon is one fifth of the screen height for the
							// first half second and height / 5.5 for the second, then the timer
							// restarts; on a 1100 px screen that is 220 px, then 200 px.
							m_timeAcumShowPressForAction += Time.deltaTime;
							
							if( m_timeAcumShowPressForAction > 0.5f )
							{
								fsize = (int)( Screen.height / 5.5f );
							
								if( m_timeAcumShowPressForAction > 1.0f )
									m_timeAcumShowPressForAction = 0;
							}
							
							int posW = Screen.width - fsize;
							// Centered on two thirds of the screen height, shifted down by
							// Global.AdvertisingSpace.
							int posH = Global.AdvertisingSpace + ( ( 2 * Screen.height ) / 3 ) - ( fsize / 2 );
							
							GUI.DrawTexture( new Rect( posW, posH, fsize, fsize), m_mousePress );
						}
					}
				}
				else
				{
					// While a guided-ball throw is armed, the same spot shows how many of the ten
					// targets are still to be picked.
					if( BallSelected == BallManager.BALL_GUIDED && m_activeThrow == true )
					{
						int fsize = (int)( Screen.height / 6.5f );
							
						int posW = Screen.width - fsize;
						int posH = Global.AdvertisingSpace + ( ( 2 * Screen.height ) / 3 ) - ( fsize / 2 );
						
						FontsBitmaps.TexturedGUITextArea( new Rect( posW, posH, fsize, fsize ), "SELECT " + ( 10 - m_myTargetedEnemies.Count ) + " TARGETS", Font1, SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE, Color.yellow );
					}
				}
				
				break;
				
			case STATE_UPGRADE:
				
				RenderDialogEngine();
				
				break;
	
			
			case STATE_WIN:
				
				ShowBanner();
				
				RenderDialogEngine();
				
				break;
				
			case STATE_LEVEL_UP:
			
				ShowBanner();
			
				DrawLevelUp();
				break;
				
			case STATE_LOAD_MENU:

				DrawLoading();
				break;
				
			case STATE_LOAD_GAME:

				DrawLoading();
				break;
				
			case STATE_INTERSTITIAL:

				DrawLoading();
				break;
				
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	public override void ChangeState( int newState )
	{
		// Any state but STATE_RUN blocks touch input at once; STATE_RUN turns it back on in its
		// Update entry step.
		base.ChangeState( newState );

		if( m_state != STATE_RUN )
			m_interaction = false;
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	private void DialogShop()
	{
		// In the 3-strikes mode the shop tutorial dialog appears only on level 1, only when no
		// dialog is open and only when TutorialShop returns true; other modes create their shop
		// dialog every time. Either way the dialog is the screen width and one sixth of its
		// height, and is discarded when Init leaves no Data for the level.
		if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
		{
			if( Global.Level == 1 && m_dialogEngine == null )
			{
				if( BallManager.Instance.TutorialShop() == true )
				{
					GameObject dialogEngine = (GameObject)( Instantiate( Instance.dialog ) );
					m_dialogEngine = dialogEngine.GetComponent("Dialog") as Dialog;
					int alto = Screen.height / 6;
					m_dialogEngine.Init( Dialog.DIALOG_SHOP, Global.Level, Screen.width, alto );
					
					if( m_dialogEngine.Data == null )
					{
						DestroyObject( m_dialogEngine.gameObject );
						m_dialogEngine = null;
					}
				}
			}
		}
		else
		{
			// Dialogs for SURVIVAL MODE
			GameObject dialogEngine = (GameObject)( Instantiate( Instance.dialog ) );
			m_dialogEngine = dialogEngine.GetComponent("Dialog") as Dialog;
			int alto = Screen.height / 6;
				
			m_dialogEngine.Init( Dialog.DIALOG_SURVIVAL_SHOP, Global.Level, Screen.width, alto );
			if( m_dialogEngine.Data == null )
			{
				DestroyObject( m_dialogEngine.gameObject );
				m_dialogEngine = null;
			}
		}
	}

	////////////////////////////////////////////////////////////////////////////////////////////////
	private void DialogEndLevel()
	{
		// Only the 3-strikes mode gets an end-of-level dialog; it is discarded in the same way
		// when the level has no data.
		if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
		{
			GameObject dialogEngine = (GameObject)( Instantiate( Instance.dialog ) );
			m_dialogEngine = dialogEngine.GetComponent("Dialog") as Dialog;
			int alto = Screen.height / 6;
			m_dialogEngine.Init( Dialog.DIALOG_LEVEL_END, Global.Level, Screen.width, alto );
			
			if( m_dialogEngine.Data == null )
			{
				DestroyObject( m_dialogEngine.gameObject );
				m_dialogEngine = null;
			}
		}
	}

    ////////////////////////////////////////////////////////////////////////////////////////////////
	private void ReleaseMemory()
	{
		// Tears down the scene before a scene load: board, interface and the singleton managers
		// first, then every screen instance still set, the gesture object and all effects found by
		// tag, and last any open dialog. STATE_LOAD_MENU and STATE_LOAD_GAME call it on the step
		// before the garbage collection.
		m_gameboard.Destroy();
		if( m_linterface != null )
		{
			m_linterface.Destroy();
		}
		GameLevelManager.Instance.Destroy();
		BallManager.Instance.Destroy();
		BasicController.Instance.Destroy();
		
		if( m_screenWin != null )
		{
			DestroyObject( m_screenWin );
		}
			
		if( m_screenLose != null )
		{
			DestroyObject( m_screenLose );
		}
		
		if( m_screenPresentation != null )
		{
			DestroyObject( m_screenPresentation );
		}
		
		if( m_screenPause != null )
		{
			DestroyObject( m_screenPause );
		}

		if( m_screenGameEnd != null )
		{
			DestroyObject( m_screenGameEnd );
		}

		if( m_screenUpgrade != null )
		{
			DestroyObject( m_screenUpgrade );
		}

		GameObject fingerGestures = GameObject.FindGameObjectWithTag( "FingerGesturesTag" );
		if( fingerGestures != null )
		{
			DestroyObject( fingerGestures );
		}
		
		GameObject[] fxTemporaires = GameObject.FindGameObjectsWithTag( "FxTemporaire" );
		if( fxTemporaires != null )
		{
			for( int i = 0; i < fxTemporaires.Length; i++ )
			{
				DestroyObject( fxTemporaires[i] );
			}
		}

		if( m_dialogEngine != null )
		{
			Debug.Log( "DESTROYING DIALOG!!!!" );
			DestroyObject( m_dialogEngine.gameObject );
			m_dialogEngine = null;
		}
		
		Debug.Log( "ALL ELEMENTS DESTROYED!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!" );
	}
	
	////////////////////////////////////////////////////////////////////////////////////////////////
    public void Update() 
    {
    	// Base Logic runs first each frame, before the Escape handling and the per-state work.
    	base.Logic();

		m_isPressedFinger = true;

		// Salir de las pantallas con la tecla Escape
		if( Input.GetKeyDown( KeyCode.Escape ) )
	    {
	    	// Escape acts as back: in the shop it leaves to the map in the 3-strikes mode or to
	    	// mode selection otherwise, in play it pauses, in pause it resumes; loading, win and
	    	// lose ignore it.
	    	switch( m_state )
	    	{
	    		case STATE_LOAD_MENU:
	    			break;
	
	    		case STATE_LOAD_GAME:
	    			break;
	    
	    		case STATE_UPGRADE:
	    			Input.ResetInputAxes();
	    			
	    			if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
	    			{
						ExitToMenuAndMap();
	    			}
	    			else
	    			{
						ExitToGameModeSelection();
	    			}
	    			break;
	    
	    		case STATE_RUN:
	    			PauseGame();
	    			break;
	    			
	    		case STATE_PAUSE:
	    			ResumeGame();
	    			break;
	
	    		case STATE_WIN:
	    			break;
	
	    		case STATE_LOSE:
	    			break;
	    	}
	    }

		switch( m_state )
		{
			case STATE_LOAD:
			
				// -1 is Unity's SleepTimeout.NeverSleep, which keeps the screen on during play.
				Screen.sleepTimeout =  -1;
								
				// Inicializar el manager de nivel
				if( Global.GameMode == Global.GAME_MODE_SURVIVAL )
	    		{
	    			// Survival always starts from the tutorial level index with its own level
	    			// file; the other branch loads levelsData[Global.Level], so Global.Level must
	    			// be a valid index there.
	    			Global.Level = Global.LEVEL_TUTORIAL;
					GameLevelManager.Instance.Init( levelSurvival );
	    		}
	    		else
	    		{
					GameLevelManager.Instance.Init( levelsData[ Global.Level ] );
	    		}
				
				Global.Strikes = 0;
				
		  			BallManager.Instance.Init();
		
				// Survival resets the economy on every load: 5000 money, zero experience and an
				// empty ball stock.
				if( Global.GameMode == Global.GAME_MODE_SURVIVAL )
	    		{
	    			Global.Level = Global.LEVEL_TUTORIAL;
					Global.Money 		= 5000;
					Global.Experience	= 0;
					
	    			BallManager.Instance.EmptyBalls();
	    		}

				// The normal ball count always comes from the level data, replacing whatever
				// BallManager held.
				BallManager.Instance.AmountBalls[BallManager.BALL_NORMAL] = GameLevelManager.Instance.Balls;
				
				// Copia de seguridad de las ball que tenemos actualmente
				if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
				{
					// The backup is taken after the ball counts are final, so Retry and the menu
					// exits restore exactly this stock.
					BallManager.Instance.BackUpLevelValues();
				}
				
				// Inicializamos los componente de la escena
				m_gameboard = new GameBoard();
				// The board must exist before the camera, which follows the player's character
				// transform from it.
				m_gameboard.CreateBoard();
				
				m_camera = new CCamera();
				m_camera.MyCamera = camera;
				m_camera.Goal = m_gameboard.MyPlayer.Character.transform;
				m_camera.Mode = CCamera.MODE_PLAYER;
				
				// Physics and fog are global settings, set on every load: gravity -40 on y, and
				// linear fog that starts at 40 units and is full at 60.
				Physics.gravity = new Vector3( 0, -40.0f, 0 );	
				
				RenderSettings.fog = true;
				RenderSettings.fogMode = FogMode.Linear;
				RenderSettings.fogDensity = 1.0f;
				RenderSettings.fogStartDistance = 40.0f;
				RenderSettings.fogEndDistance = 60.0f;
				RenderSettings.fogColor = new Color( 89/255.0f, 77/255.0f, 155/255.0f);
				
				
				// Font sizes depend on Screen.height and are computed here, before any state that
				// draws text.
				SetFontSizes();
				
				// The 3-strikes tutorial goes straight to the presentation; every other start goes
				// through the shop first.
				if( Global.GameMode == Global.GAME_MODE_3_STRIKES )
				{
					if( Global.Level == Global.LEVEL_TUTORIAL )
					{
						ChangeState( STATE_PRESENTATION );
					}
					else
					{
						ChangeState( STATE_UPGRADE );
					}
				}
				else
				{
					ChangeState( STATE_UPGRADE );
				}
				break;
	
			case STATE_STORY:
				break;
	
			case STATE_UPGRADE:

				// Shop entry: shows the upgrade screen with the shop melody when the prefab is
				// set, then possibly the shop dialog.
				if( m_iterator == 1 )
				{
					if( screenUpgrade != null )
					{
						m_screenUpgrade = (GameObject)( Instantiate( screenUpgrade ) );
					   	
					   	// Sonido en profundidad
						StopAllSounds();	
						PlaySoundMelodyShop();
					}
					
					DialogShop();
				}
				
				break;
				
			case STATE_PRESENTATION:

				// Presentation entry removes the shop screen and shows the presentation screen; a
				// banner is requested only when advertising space is reserved. After that the
				// camera and board tick every frame.
				if( m_iterator == 1 )
				{
					Instance.StopAllSounds();
					
					Destroy( m_screenUpgrade );
					
					if( screenPresentation != null )
					{
						m_screenPresentation = (GameObject)( Instantiate( screenPresentation ) );
					}
				
					if( Global.AdvertisingSpace > 0 )
					{
						// With AdvertisingSpace 100 on a 1080 px wide screen the banner call
						// receives 20 and 306.
						AdmobAd.Instance().LoadBannerAd( AdmobAd.BannerAdType.SmartBanner, ( Global.AdvertisingSpace - 60 ) / 2, ( Screen.width - 468 ) / 2 );
					}
				}
				
				m_camera.Logic();
				m_gameboard.Logic();

				break;
				
			case STATE_DIALOG:

				// Dialog entry mutes the game melody and plays the dialog melody; the state ends
				// by itself through StartGameX once the interface has no dialog left.
				if( m_iterator == 1 )
				{
					audio1.volume = 0;
					StopAllSounds();
					PlaySoundMelodyDialog();
				}

				m_camera.Logic();
				m_gameboard.Logic();
				
				if( m_linterface.MyDialog == null )
				{
					StartGameX();
				}

				break;
				
			case STATE_LEVEL_UP:
			
				// Level-up pauses the board on entry, then waits until m_timeAcum passes two
				// seconds of frame time before restarting it and entering STATE_RUN; DrawLevelUp
				// shows the level number meanwhile.
				if( m_iterator == 1 )
				{
					m_gameboard.StopBoard( false );
				}
				
				m_camera.Logic();
				m_gameboard.Logic();
				
				m_timeAcum += Time.deltaTime;
				if( m_timeAcum > 2.0f )
				{
					m_gameboard.StartBoard( false );
		
					ChangeState( STATE_RUN );
				}
				
				break;
			
			case STATE_RUN:
				
				// Run entry turns touch input back on after ChangeState cleared it and shows the
				// banner; each frame then ticks camera and board and counts down TotalTime.
				if( m_iterator == 1 )
				{
					m_interaction = true;
					
					AdmobAd.Instance().ShowBannerAd();
				}
				
				m_camera.Logic();
				m_gameboard.Logic();

				UpdateTotalTime();
				
				break;

			// Only the camera moves here; the board is not ticked.
			case STATE_QUIET:
				
				m_camera.Logic();

				break;
				
			case STATE_WIN:
				
				// Win entry removes the in-game interface, shows the win screen with its tune and
				// opens the end-of-level dialog; camera and board keep ticking behind it.
				if( m_iterator == 1 )
				{
					Destroy( m_interface );
					
					if( screenWin != null )
					{
						m_screenWin = (GameObject)( Instantiate( screenWin ) );
					   	
					   	// Sonido en profundidad
						StopAllSounds();					   	
						PlaySoundMelodyWin();
					}

					DialogEndLevel(); 
				}

				m_camera.Logic();
				m_gameboard.Logic();
				
				break;
				
			case STATE_GAME_END:
				
				if( m_iterator == 1 )
				{
					// Game end replaces the win screen with the end screen and hides the banner.
					if( m_screenWin != null )
					{
						DestroyObject( m_screenWin );
						m_screenWin = null;
					}
					
					if( screenGameEnd != null )
					{
						m_screenGameEnd = (GameObject)( Instantiate( screenGameEnd ) );
					}

					AdmobAd.Instance().HideBannerAd();
				}

				break;
				
			case STATE_LOSE:

				// Lose entry follows the win entry, without the dialog.
				if( m_iterator == 1 )
				{
					Destroy( m_interface );
					
					if( screenLose != null )
					{
						m_screenLose = (GameObject)( Instantiate( screenLose ) );
					   	
						// Sonido en profundidad
						StopAllSounds();
						PlaySoundMelodyLose();
					}
				}
				
				m_camera.Logic();
				m_gameboard.Logic();
				
				break;
				
			case STATE_PAUSE:

				// Pause entry shows the pause screen, hides the interface, mutes the melody and
				// hides the banner; the camera and board are not ticked while paused, and
				// ResumeGame undoes these steps.
				if( m_iterator == 1 )
				{
					if( screenPause != null )
					{
						m_screenPause = (GameObject)( Instantiate( screenPause ) );
					}

					m_interface.SetActive( false );
					
					audio1.volume = 0; // Mute the music of the game in Pause State
					AdmobAd.Instance().HideBannerAd();
				}
				
				break;
				
			case STATE_LOAD_MENU:
				
				// Scene exit in four steps: hide the banner and, by setting m_iterator back to 0,
				// repeat step 1 until m_timeAcum reaches one second; then ReleaseMemory, then a
				// garbage collection, then the Menus scene load, each on its own step.
				switch( m_iterator )
				{
				case 1:
					// Wait a second to be sure that we destroy the interstitial before to change the scene
					AdmobAd.Instance().HideBannerAd();
					 
					m_timeAcum += Time.deltaTime;
					if( m_timeAcum < 1.0f )
						m_iterator = 0;
						
					break;
						
				case 2:
					
					// Realiza un despeje de memoria de la escena Engine
					ReleaseMemory();

					break;
					
				case 3:
					
					// Pasamos la recoleccion de basura de C#, no liberar texturas;) eso lo sabemos hacer...
					System.GC.Collect();
					
					break;
					
				case 4:
					
					// Pasamos al menu principal del juego
					Input.ResetInputAxes();
					Application.LoadLevel( "Menus" );
					
					break;
					
				}
				
				break;
				
			case STATE_LOAD_GAME:

				// The same four steps as STATE_LOAD_MENU, ending with a reload of the Engine
				// scene.
				switch( m_iterator )
				{
				case 1:
					
					// Wait a second to be sure that we destroy the interstitial before to change the scene
					AdmobAd.Instance().HideBannerAd();

					m_timeAcum += Time.deltaTime;
					if( m_timeAcum < 1.0f )
						m_iterator = 0;
						
					break;
						
				case 2:
					
					// Realiza un despeje de memoria de la escena Engine
					ReleaseMemory();

					break;
					
				case 3:
					
					// Pasamos la recoleccion de basura de C#, no liberar texturas;) eso lo sabemos hacer...
					System.GC.Collect();
					
					break;
					
				case 4:
					
					Application.LoadLevel( "Engine" );
					
					break;
					
				}
				
				break;
				
			case STATE_FREEZE:
				
				// Quitar el control del ball cuando hacemos el slow-motion
				if( m_iterator == 1 )
				{
					// Freeze entry stops the ball; a press in OnFingerDown then applies its action
					// and moves on to STATE_DIALOG, and only the camera ticks meanwhile.
					m_gameboard.MyBall.StopBall();
				}
				
				m_camera.Logic();
				
				break;
				
		}
	}
}
