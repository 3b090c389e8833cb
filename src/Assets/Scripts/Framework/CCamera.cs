/*
 * Drives the game camera each frame from a mode set by the rest of the game. The modes are
 * following the player, following a ball, holding on a fixed point, sliding between two points,
 * orbiting on victory, and rising on game over. FollowBall, FixCamera, FollowPlayer, VictoryX and
 * GameOver set the mode and the positions it reads, and Logic places and aims m_camera to match.
 * Moving to or from a fixed point goes through MODE_TRANSITION, which slides a focus point from
 * m_positionInitial toward m_positionTarget and then applies ModeTarget. Setting Mode raises an
 * event for the player, ball and fixed modes.
 */
using UnityEngine;

public class CCamera : Actor 
{
	public const int STATE_LOAD = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_ROTATION = 2;
	
	public const int MODE_PLAYER = 0;
	public const int MODE_BALL = 1;
	public const int MODE_TRANSITION = 2;
	public const int MODE_FIXED = 3;
	public const int MODE_GAMEOVER = 4;
	public const int MODE_VICTORY = 5; 
	
	public const string EVENT_CAMERA_PLAYER = "EVENT_CAMERA_PLAYER";
	public const string EVENT_CAMERA_BALL = "EVENT_CAMERA_BALL";
	public const string EVENT_CAMERA_FIXED = "MODE_FIXED";
	
	public const float SPEED_MOVE = 50f;
	public const float SPEED_ROTATE = 1.2f;
	public const float STEP_MOUSE_WHEEL = 500f;
	
	public const float ANGLE_ROTATION = 1.57f;
	
	private Camera m_camera;
	
	private int m_mode;
	private float m_delayTime = 0.5f;
	/// <summary>
	/// Horizontal distance from the focus point to the camera; the victory orbit widens it.
	/// </summary>
	private float m_radius = 7.5f;
	/// <summary>
	/// Height of the camera above the focus point; the game-over rise increases it.
	/// </summary>
	private float m_height = 5.1f;
	private float m_rotation;
	
	/// <summary>
	/// Mode to apply when a transition ends, or -1 when none is pending.
	/// </summary>
	private int m_modeTarget = -1;
	
	private Transform m_goal;
	
	private Vector3 m_positionInitial;
	private Vector3 m_positionCurrent;
	private Vector3 m_positionTarget;
	/// <summary>
	/// Full displacement of a transition, target minus start, scaled each frame by elapsed time
	/// over m_delayTime.
	/// </summary>
	private Vector3 m_step;
	
	private float m_angleVictory;
	
	/// <summary>
	/// Focus-to-target distance from the previous transition frame; 0 means it has not yet been
	/// seeded.
	/// </summary>
	private float m_lastDistance;
	
	public CCamera()
	{
		ChangeState(STATE_IDLE);
	}
	
	public int Mode{
		get{
			return m_mode;
		}
		// Only the player, ball and fixed modes raise an event; transition, game-over and victory
		// change silently.
		set{
			m_mode = value;
			switch(m_mode){
				case MODE_PLAYER:
					BasicController.Instance.DispatchBasicEvent(EVENT_CAMERA_PLAYER);
					break;
				case MODE_BALL:
					BasicController.Instance.DispatchBasicEvent(EVENT_CAMERA_BALL);
					break;
				case MODE_FIXED:
					BasicController.Instance.DispatchBasicEvent(EVENT_CAMERA_FIXED);
					break;
			}

		}
	}
	
	public int ModeTarget{
		get{
			return m_modeTarget;
		}
		// Setting a target also sets the inherited m_iterator back to 0.
		set{
			m_modeTarget = value;
			m_iterator = 0;
		}
	}
	
	public Camera MyCamera{
		get{
			return m_camera;
		}
		set{
			m_camera = value;
		}
	}
	
	public Transform Goal{
		get{
			return m_goal;
		}
		set{
			m_goal = value;
		}
	}
	
	public float Rotation{
		get{
			return m_rotation;
		}
		set{
			m_rotation = value;
		}
	}
	
	public void Start()
	{
	}
	
	public override void Destroy ()
	{
		base.Destroy ();
	}
	
	
	private void AskForCameraChange()
	{
	}
	
	public void FollowBall(Transform _goal)
	{
		Debug.Log("CCamera::FollowBall::_goal="+_goal);
		Goal = _goal;
		Mode = MODE_BALL;
	}
	
	/// <summary>
	/// Starts a slide from the current Goal position to _positionGoal that ends in MODE_FIXED. Goal
	/// must be set, since its position is read; it is then cleared so the fixed mode follows no
	/// object. Calls made while already fixed or already heading there are ignored.
	/// </summary>
	public void FixCamera(Vector3 _positionGoal){
		
		if(Mode == MODE_FIXED || ModeTarget == MODE_FIXED) return;
		
		Debug.Log("CCamera::FixCamera::_positionGoal="+_positionGoal);
		m_positionInitial = new Vector3(Goal.transform.position.x, Goal.transform.position.y, Goal.transform.position.z);
		Goal = null;
		m_positionTarget = new Vector3(_positionGoal.x,_positionGoal.y,_positionGoal.z);
		m_step = m_positionTarget - m_positionInitial;
		Mode = MODE_TRANSITION;
		ModeTarget = MODE_FIXED;
		m_delayTime = 0.5f;
		m_timeAcum = 0;
		
		m_lastDistance = 0;
	}
	
	/// <summary>
	/// Starts a slide back to the player. A call flagged as coming from a ball is honoured only
	/// while the camera follows a ball. The start is the followed object if any, otherwise the last
	/// fixed point. The end is the player's position at the moment of the call, not a moving
	/// target.
	/// </summary>
	public void FollowPlayer(bool _isBallReporting)
	{
		if(_isBallReporting && Mode != MODE_BALL) return;
		
		if(Mode == MODE_PLAYER || ModeTarget == MODE_PLAYER) return;
		Debug.Log("CCamera::FixCamera::FollowPlayer::Mode="+Mode);
		if(Goal != null){
			m_positionInitial = new Vector3(Goal.transform.position.x, Goal.transform.position.y, Goal.transform.position.z);
		}else{
			m_positionInitial = new Vector3(m_positionTarget.x,m_positionTarget.y, m_positionTarget.z);
		}
		Goal = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
		m_positionTarget = new Vector3(Goal.transform.position.x, Goal.transform.position.y, Goal.transform.position.z);
		m_step = m_positionTarget - m_positionInitial;
		Mode = MODE_TRANSITION;
		ModeTarget = MODE_PLAYER;
		m_delayTime = 0.5f;
		m_timeAcum = 0;
		
		m_lastDistance = 0;
	}
	
	public void VictoryX(){
		if(Mode != MODE_VICTORY){
			Mode = MODE_VICTORY;
			Vector3 camera = m_camera.transform.position;
			Transform player = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
			// The offset start minus camera is (-fx*r, h, -fz*r), so Atan2 of its z and x parts
			// plus PI gives the angle of the player's forward direction. The orbit in Logic
			// therefore begins with the camera behind the player.
			Vector3 start = camera + new Vector3(-player.forward.x*m_radius, m_height, -player.forward.z*m_radius);
			m_angleVictory = Mathf.Atan2(start.z-camera.z,start.x-camera.x) + Mathf.PI;
			ChangeState(STATE_IDLE);
		}
	}
	
	public void GameOver(){
		if(Mode != MODE_GAMEOVER){
			Mode = MODE_GAMEOVER;
			ChangeState(STATE_IDLE);
		}
	}
	
	public override void Logic()
	{
		base.Logic();
		
		AskForCameraChange();
		
		switch(m_mode){
			case MODE_PLAYER:
				// When m_iterator reads 1 and no balls remain available, the enemies are sent to
				// full speed.
				if(m_iterator == 1 && BallManager.Instance.TotalBallsAvailable() == 0){
					WorldEngine.Instance.MyGameBoard.EnemyManager.MaxSpeedEnemies();
				}
				m_goal = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				// The camera sits m_radius behind the focus along the player's flattened forward
				// direction and m_height above it, and looks at a point m_radius ahead at focus
				// height. With forward (0,0,1) it sits at focus+(0,5.1,-7.5) and looks at
				// focus+(0,0,7.5).
				Global.SetPosition(m_camera.transform, m_goal.transform.position+new Vector3( -m_goal.transform.forward.x * m_radius, m_height, -m_goal.transform.forward.z * m_radius));
				Global.LookAtTarget(m_camera.transform, m_goal.transform.position+new Vector3(+m_goal.transform.forward.x * m_radius, 0, +m_goal.transform.forward.z * m_radius));
				break;
			case MODE_BALL:
				Transform player = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				if(m_goal != null){
					Global.SetPosition(m_camera.transform, m_goal.transform.position+new Vector3( -player.forward.x * m_radius, m_height, -player.forward.z * m_radius));
					Global.LookAtTarget(m_camera.transform, m_goal.transform.position+new Vector3(+player.forward.x * m_radius, 0, player.forward.z * m_radius));
				}else{
					// A lost ball target falls back to following the player.
					Mode = MODE_PLAYER;
				}
				break;
			
			case MODE_FIXED:
				player = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				Global.SetPosition(m_camera.transform, m_positionTarget+new Vector3( -player.forward.x * m_radius, m_height, -player.forward.z * m_radius));
				Global.LookAtTarget(m_camera.transform, m_positionTarget+new Vector3( +player.forward.x * m_radius, 0, +player.forward.z * m_radius));
				break;
			
			case MODE_TRANSITION:
				player = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				// The camera is placed from the focus computed on the previous frame, and only
				// then does the focus advance.
				Global.SetPosition(m_camera.transform, m_positionCurrent+new Vector3( -player.forward.x * m_radius, m_height, -player.forward.z * m_radius));
				Global.LookAtTarget(m_camera.transform, m_positionCurrent+new Vector3( +player.forward.x * m_radius, 0, player.forward.z * m_radius));
				m_timeAcum += Time.deltaTime;
				// Linear step: with start (0,0,0), target (10,0,0) and a 0.5 s delay, 0.25 s in
				// gives (5,0,0) and a distance of 5.
				m_positionCurrent = m_positionInitial + m_step * m_timeAcum/m_delayTime;
				float d = Vector3.Distance(m_positionCurrent, m_positionTarget);
				if(m_lastDistance == 0) m_lastDistance = d;
				// The slide ends within 1 unit of the target, or as soon as the distance grows,
				// which catches a frame that steps past the target. ModeTarget is then applied and
				// cleared.
				if(d < 1f || m_lastDistance < d){
					Mode = ModeTarget;
					ModeTarget = -1;
				}
				
				m_lastDistance = d;
				break;
				
			case MODE_VICTORY:
				// Each frame turns the orbit by PI times deltaTime, so half a turn takes about one
				// second. It also widens the radius by twice that angle, about 6.3 units over the
				// half turn. m_timeAcum counts the angle turned, and once it reaches PI,
				// WorldEngine's victory handler is called on every later frame.
				if(m_timeAcum < Mathf.PI){
					float deltaAngle = Mathf.PI * Time.deltaTime;
					m_angleVictory+=deltaAngle;
					m_timeAcum+=deltaAngle;
					m_radius+=(deltaAngle*2);
				}else{
					WorldEngine.Instance.VictoryX();
				}
				m_goal = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				Global.SetPosition(m_camera.transform, m_goal.transform.position+new Vector3( -m_radius*Mathf.Cos(m_angleVictory), m_height, -m_radius*Mathf.Sin(m_angleVictory)));
				Global.LookAtTarget(m_camera.transform, m_goal.transform.position+new Vector3(+m_radius*Mathf.Cos(m_angleVictory), 0, +m_radius*Mathf.Sin(m_angleVictory)));
				break;
			case MODE_GAMEOVER:
				switch(m_iterator){
					case 1:
						// On frames where m_iterator reads 1, the height grows by 10 times
						// deltaTime until it reaches SPEED_MOVE (50). The camera then holds in
						// MODE_FIXED and hands over to WorldEngine's game over.
						if(m_height < SPEED_MOVE){
							m_height += 10*Time.deltaTime;
							m_iterator = 0;
						}else{
							Mode = MODE_FIXED;
							WorldEngine.Instance.GameOver();
						}
						break;
				}
				m_goal = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform;
				Global.SetPosition(m_camera.transform, m_goal.transform.position+new Vector3( -m_goal.transform.forward.x * m_radius, m_height, -m_goal.transform.forward.z * m_radius));
				Global.LookAtTarget(m_camera.transform, m_goal.transform.position+new Vector3( +m_goal.transform.forward.x * m_radius, 0, +m_goal.transform.forward.z * m_radius));
				break;
		}
	}
}
