/*
 * Owns one play session's scene objects: CreateBoard instantiates the level, ambient light and
 * player once, balls are spawned on request, and the enemy manager lives here. Balls are tracked
 * in m_balls and drop out through their ObjectDestroyed event. The state, set by StartBoard,
 * StopBoard and GameOver, decides in Logic which of enemies, balls and player update each frame.
 * CreateBoard must run before AskForBall, the ball loops or load and idle Logic, since the ball
 * list and enemy manager are created there.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameBoard : StateManager
{
	//########################################################################
	//
	//                                  CONSTANTS
	//
	//########################################################################

	//states
	public const int STATE_NULL = -1;
	public const int STATE_LOAD = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_DEATH = 2;
	public const int STATE_VICTORY = 4;

	public const float X_INI = 0.0f;
	public const float Y_INI = +0.0f;
	public const float Z_INI = +0.0f;
	
	public const string FLOOR = "floor";

	//########################################################################
	//
	//                                   VARIABLES
	//
	//########################################################################
	private GameObject m_level;
	private GameObject m_player;
	private GameObject m_light;
	private GameObject m_floor;
	
	private List<GameObject> m_players;
	private List<GameObject> m_balls;
	
	private EnemyManager m_enemyManager;
	
	private bool m_enemyHasFallen = false;
	
	private Player m_lplayer;
	
	private Ball m_myBall;
	
	private bool m_hasBeenCreated = false;
	private int m_ballCounter;

	//########################################################################
	//
	//                                   CONSTRUCTORS
	//
	//########################################################################
	public GameBoard()
	{
		// Starting in STATE_NULL keeps Logic idle until the board is created or started.
		ChangeState (STATE_NULL);
	}

	//########################################################################
	//
	//                                  GETTERS SETTERS
	//
	//########################################################################
	public GameObject Level{
		get{
			return m_level;
		}
		set{
			m_level = value;
		}
	}
	
	public Player MyPlayer{
		get{
			return m_lplayer;
		}
	}
	
	public Ball MyBall{
		get{
			return m_myBall;
		}set{
			m_myBall = value;
		}
	}
	
	
	public EnemyManager EnemyManager{
		get{
			return m_enemyManager;
		}
	}
	
	public GameObject Floor{
		get{
			return m_floor;
		}
	}
	
	public bool EnemyHasFallen{
		get{
			return m_enemyHasFallen;
		}set{
			m_enemyHasFallen = value;
		}
	}
	
	
	//########################################################################
	//
	//                                 PUBLIC METHODS
	//
	//########################################################################
	
	private void Start(){
		ChangeState(STATE_LOAD);
	}
	
	public void Destroy()
	{
		m_enemyManager.Destroy();
		m_lplayer.Destroy();
		
		UnityEngine.Object.DestroyObject(m_level);
		UnityEngine.Object.DestroyObject(m_light);
	}

	public void CreateBoard()
	{
		// Guarded so a second call does not duplicate the level, light or player.
		if(m_hasBeenCreated) return;
		m_hasBeenCreated = true;
		m_players = new List<GameObject>();
		m_balls = new List<GameObject>();
		m_enemyManager = new EnemyManager();

		Vector2 iniPosition = new Vector2(X_INI, Z_INI);
		// The level comes from the first entry of WorldEngine's level list, placed 10 units below
		// the origin.
		m_level = (GameObject)Instantiate(WorldEngine.Instance.levels[0], new Vector3(iniPosition.x, -10, iniPosition.y), new Quaternion(0, 0, 0, 0));
		m_light = (GameObject)Instantiate(WorldEngine.Instance.lightAmbient, new Vector3(iniPosition.x, 500, iniPosition.y), new Quaternion(1,1,1,1));

		// Looked up by tag after the level is instantiated, so a floor inside the new level can be
		// found.
		m_floor = GameObject.FindGameObjectWithTag(FLOOR);
		
		
		AddPlayer(new Vector3(0, -8, 0));
		
		// Ends in STATE_LOAD, where balls and the player update but enemies wait for StartBoard.
		ChangeState(STATE_LOAD);
	}
	
	public void OnDestroyPlayerControlled(GameObject obj){
		
	}
	
	public void AddPlayer(Vector3 _position)
	{
		// The prefab is created at the origin; the spawn position is passed to Initialization
		// instead.
		m_player = (GameObject)Instantiate(WorldEngine.Instance.mainPlayer, new Vector3(0, 0, 0), new Quaternion(0, 0, 0, 0));
		m_lplayer = m_player.GetComponent<Player>();
		m_lplayer.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyPlayerControlled);
		m_lplayer.Initialization("player",0,100,0f,_position);
	}
	
	public void OnDestroyPlayer(GameObject obj){
		if(m_players.Remove(obj)){
			Debug.Log("GameBoard::OnDestroyPlayer::PLAYER CORRECTLY REMOVED!!!!");
		}
	}
	
	public Ball AskForBall(Vector3 origin, Vector3 target, int _type,bool _follow,bool _velocity, int _indexThree)
	{
		GameObject ballObj;
		// BALL_THREE with an index takes its prefab from ballsThree; any other case indexes balls
		// by _type.
		if(_type == BallManager.BALL_THREE && _indexThree != -1){
			ballObj = (GameObject)Instantiate(WorldEngine.Instance.ballsThree[_indexThree], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));
		}else{
			ballObj = (GameObject)Instantiate(WorldEngine.Instance.balls[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));
		}
		Ball ball = ballObj.GetComponent<Ball>();
		ball.Initialization(_type, origin, target, _follow, _velocity);
		// Subscribing OnDestroyBall lets a destroyed ball remove itself from m_balls.
		ball.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyBall);
		m_balls.Add(ballObj);
		
		return ball;
	}
	
	public void OnDestroyBall(GameObject obj){
		// Removing a newly built delegate works because delegates compare equal by target and
		// method, so this detaches the handler added in AskForBall.
		obj.GetComponent<Ball>().ObjectDestroyed -= new DestroyFromListEventHandler(OnDestroyBall);
		if(m_balls.Remove(obj)){
			Debug.Log("GameBoard::OnDestroyBall::BALL CORRECTLY REMOVED!!!!");
		}
	}
	
	public void SleepBalls(){
		for(int i=0; i<m_balls.Count; i++){
			m_balls[i].GetComponent<Ball>().SleepBall();
		}
	}
	
	public void WakeUpBalls(){
		for(int i=0; i<m_balls.Count; i++){
			m_balls[i].GetComponent<Ball>().WakeUpBall();
		}
	}
	
	
	public void StartBoard(bool _extra)
	{
		// _extra also starts the enemy patterns; without it only the state changes.
		if(_extra){
			m_enemyManager.StartPatterns(true);
		}
		ChangeState(STATE_IDLE);
	}
	
	public void StopBoard(bool _extra){
		if(_extra){
			m_enemyManager.StopPatterns();
		}
		// Returning to STATE_LOAD stops enemy updates while balls and the player keep updating.
		ChangeState(STATE_LOAD);
	}
	
	public void GameOver(){
		// Runs once: the camera and enemies are notified only on the first call, before entering
		// STATE_DEATH.
		if(m_state != STATE_DEATH){
			WorldEngine.Instance.MyCamera.GameOver();
			m_enemyManager.GameOver();
			ChangeState(STATE_DEATH);
		}
	}
	
	public bool IsGameOver(){
		return (m_state == STATE_DEATH);
	}
	
	
	public override void Logic()
	{
		base.Logic();
		
		// Per state: load updates balls and player, idle adds enemies, death updates enemies and
		// player but not balls, and null does nothing.
		switch (m_state)
		{
			case STATE_LOAD:
				for(int i=0; i<m_balls.Count; i++){
					m_balls[i].GetComponent<Ball>().Logic();
				}
				
				if(m_lplayer != null){
					m_lplayer.Logic();
				}
				break;
			case STATE_IDLE:
				m_enemyManager.Logic();
				for(int i=0; i<m_balls.Count; i++){
					m_balls[i].GetComponent<Ball>().Logic();
				}
				
				if(m_lplayer != null){
					m_lplayer.Logic();
				}
				break;
			case STATE_DEATH:
				m_enemyManager.Logic();
				if(m_lplayer != null){
					m_lplayer.Logic();
				}
				break;
			case STATE_NULL:break;
		}
	}
	
}
