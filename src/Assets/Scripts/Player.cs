/*
 * Controls the player character as a state machine that Logic advances each frame: idle, throwing
 * a ball, turning toward a target, dying and celebrating. ShootControlled spends one ball of the
 * chosen type and stores the target. The THROWING state then asks the game board for the ball
 * after a short delay. Contact with a running enemy kills the player and ends the game.
 * UpdateArrow keeps two floor arrows pointed at the aim point while the throw input is held, and
 * the IUnit members forward to the inherited Actor ones.
 */
using UnityEngine;
using System.Collections.Generic;
using Vectrosity;

public class Player : Actor, IUnit{
	
	public const string NAME_PLAYER = "player";
	
	public const int 	LIFE 							= 1000;
	
	public const string	EVENT_FACING_TARGET				= "EVENT_FACING_TARGET";
	
	//Estados
	public const int STATE_IDLE 						= 0;
	public const int STATE_THROWING						= 1;
	public const int STATE_FACE_TARGET_TUTORIAL			= 2;
	public const int STATE_FACE_TARGET					= 3;
	public const int STATE_DIE							= 4;
	public const int STATE_VICTORY						= 5;
	
	//Animaciones
	public const int ANIMATION_IDLE 					= 0;
	public const int ANIMATION_THROW					= 1;
	public const int ANIMATION_VICTORY					= 2;
	public const int ANIMATION_DEATH					= 3;
	
	//Variables
	float m_rotationAngle;
	float m_angleTarget;
	
	VectorLine m_myAreaFog;
	GameObject m_arrow;
	GameObject m_miniArrow;
	
	float m_intialRotationAngle;
	Vector3 m_targetShoot;
	int m_typeShoot;
	
	//Propiedades
	public float RotationAngle{
		set{
			m_rotationAngle = value;
			if(m_rotationAngle < 0){
				m_rotationAngle	= 360+m_rotationAngle;	
			}
			if(m_rotationAngle >360){
				m_rotationAngle = m_rotationAngle -360;	
			}
			Global.RotateEuler(Character.transform, 0, m_rotationAngle, 0);
		}
		get{
			return m_rotationAngle;
		}
	}
	
	#region Initialization
	public void Initialization(string pname, int type, int life, float speed, Vector3 position){
		// The int casts truncate the position toward zero, so x 3.7 becomes 3 and -2.5 becomes -2.
		Init(pname, (int)position.x, (int)position.y, (int)position.z, 0, LIFE, 20, new Vector3(2.0f,2.0f,2.0f), true, true);
		
		AnimationStates = new List<string>();
		AnimationStates.Add("stateID,0");
		AnimationStates.Add("stateID,1");
		AnimationStates.Add("stateID,2");
		AnimationStates.Add("stateID,3");
		
		ChangeState(STATE_IDLE);	
	}
	#endregion
	
	#region Update
	public override void Destroy(){
		if(m_arrow!=null){
			DestroyObject(m_arrow);
			m_arrow=null;
		}
		if(m_miniArrow!=null){
			DestroyObject(m_miniArrow);
			m_miniArrow=null;
		}
		base.Destroy();
	}
	
	public override void OnTriggerEnter(Collider other) {		
		
		base.OnTriggerEnter(other);
		
		// m_nameObjectCollided is read after the base call. Only enemies in one of the two run
		// states affect the player here.
		if (m_nameObjectCollided == Enemy.NAME_ENEMY){
			Enemy enemy = other.collider.gameObject.GetComponent<Enemy>();
			if(enemy.State==Enemy.STATE_RUN || enemy.State==Enemy.STATE_RUN_GAMEOVER){
				enemy.Eat();
				// The guard avoids re-entering the death state when the player is already dead.
				// GameOver is still called on every such contact.
				if(m_state!=STATE_DIE){
					ChangeState(STATE_DIE);
				}
				WorldEngine.Instance.MyGameBoard.GameOver();
			}
		}
	}
	
	#endregion
	
	#region IUnit implementation
	public void ApplyDamage(int _damage, Vector3 _position){
		m_life-=_damage;
		if(m_life<=0){
			ChangeState(STATE_DIE);
		}
	}	
	#endregion
	
	#region Functions
	/// <summary>
	/// Acts only when idle and at least one ball of _type remains. Taking the last ball (1 to 0)
	/// switches the selection back to the normal ball and slot 0. Enemy patterns are stopped and
	/// the knocked count is reset before the target and type are saved for the THROWING state.
	/// </summary>
	public void ShootControlled(Vector3 _target,int _type){
		if(m_state==STATE_IDLE){		
			int iAmount = BallManager.Instance.AmountBalls[_type];
			if (iAmount > 0){				
				ChangeState(STATE_THROWING);
				BallManager.Instance.AmountBalls[_type] = iAmount - 1;
				if ((iAmount - 1) <= 0){
					WorldEngine.Instance.BallSelected = BallManager.BALL_NORMAL;
					WorldEngine.Instance.MyInterface.SlotsBalls.SetSelectedSlot(0);
				}
				
				WorldEngine.Instance.MyGameBoard.EnemyManager.StopPatterns();
				WorldEngine.Instance.MyInterface.ResetEnemyKnocked();
				m_targetShoot = _target;
				m_typeShoot = _type;
			}
		}
	}
	
	public void VictoryX(){
		WorldEngine.Instance.MyCamera.VictoryX();
		ChangeState(STATE_VICTORY);
	}
	
	/// <summary>
	/// In the tutorial turn, _angleTarget is an absolute heading that Logic eases toward.
	/// </summary>
	public void FaceTargetTutorial(float _angleTarget){
		m_intialRotationAngle = RotationAngle;
		m_angleTarget = _angleTarget;
		ChangeState(STATE_FACE_TARGET_TUTORIAL);
	}
	/// <summary>
	/// Here _angleTarget is an offset added to the current heading over 0.5 s.
	/// </summary>
	public void FaceTarget(float _angleTarget){
		m_intialRotationAngle = RotationAngle;
		m_angleTarget = _angleTarget;
		ChangeState(STATE_FACE_TARGET);
	}
	
	/// <summary>
	/// Both arrows are created from the same prefab on the first call with a character, then only
	/// shown or hidden. Destroy removes them.
	/// </summary>
	public  void UpdateArrow(){
		if(m_character!=null){
			if(m_arrow==null){
				m_arrow =  (GameObject)Instantiate(WorldEngine.Instance.arrow, new Vector3(),new Quaternion(0,0,0,0));
				
				m_miniArrow =  (GameObject)Instantiate(WorldEngine.Instance.arrow, new Vector3(),new Quaternion(0,0,0,0));
			}
			if(WorldEngine.Instance.PressForThrowBall){
				m_arrow.SetActive(true);
				m_miniArrow.SetActive(true);
				
				float _distance=Global.DistanceAbsoluteXZ(m_character.transform.position,WorldEngine.Instance.GoalCollisionPoint);
					
				// The main arrow's length follows the XZ distance to the aim point, so 20 units
				// gives scale 5. The mini arrow keeps a fixed long, thin scale.
				Global.SetScale(m_arrow,_distance/4,1f,0.3f);
				Global.SetScale(m_miniArrow,100,1f,0.05f);
				
				// Both arrows sit just above the floor at the character's XZ, with the mini arrow
				// 0.005 lower than the main one.
				Vector3 position = new Vector3(m_character.transform.position.x,
												WorldEngine.Instance.MyGameBoard.Floor.transform.position.y+0.06f,
												m_character.transform.position.z);
				
				Global.SetPosition(m_arrow.transform,position);
				
				position = new Vector3(	m_character.transform.position.x,
												WorldEngine.Instance.MyGameBoard.Floor.transform.position.y+0.055f,
												m_character.transform.position.z);
				
				Global.SetPosition(m_miniArrow.transform,position);
				
				// Atan2 of the x offset over the z offset gives a yaw measured from +Z toward +X,
				// matching Unity's Y rotation. A fixed offset is added before converting to
				// degrees.
				float angle = Mathf.Atan2(WorldEngine.Instance.GoalCollisionPoint.x - Character.transform.position.x,
				 WorldEngine.Instance.GoalCollisionPoint.z - Character.transform.position.z);
				 
				 angle+=4.712389f;
				
				Global.RotateEuler(m_arrow.transform, 0, angle*Mathf.Rad2Deg, 0);
				
				Global.RotateEuler(m_miniArrow.transform, 0, angle*Mathf.Rad2Deg, 0);
			}else{
				m_arrow.SetActive(false);
				m_miniArrow.SetActive(false);
			}
		}
		
	}
	
	public override void Logic(){
		
		base.Logic();
		
		//Actualiza sola la gravedad
		if(UpdateGravity()){
		}
		
		UpdateArrow();
		
		switch(m_state){
		case STATE_IDLE:
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_IDLE, true);				
			}
			Global.MoveController(Character,Vector3.zero, Physics.gravity);
		break;
		case STATE_THROWING:
			// Iterator 1 starts the throw animation. On 2, time builds up, and m_iterator is set
			// back to 1 until 0.3 s have passed. Then the ball is requested and m_timeAcum
			// restarts, and the default branch returns to idle after a further 2 s.
			switch(m_iterator){
			case 1:	
				ChangeAnimation(ANIMATION_THROW, false);
				break;
			case 2:
				m_timeAcum += UnityEngine.Time.deltaTime;
				if( m_timeAcum > 0.3f){
					m_timeAcum = 0;
					WorldEngine.Instance.MyGameBoard.MyBall = WorldEngine.Instance.MyGameBoard.AskForBall(		Character.transform.position,
																													m_targetShoot,
																													m_typeShoot,
																													true,
																													false, 
																													-1
																													);
				}else{
					m_iterator = 1;
				}
				break;
			default:
				m_timeAcum += UnityEngine.Time.deltaTime;
				if( m_timeAcum > 2.0f){
					ChangeState(STATE_IDLE);
				}
				break;
			}
			Global.MoveController(Character,Vector3.zero, Physics.gravity);
		break;
		case STATE_FACE_TARGET_TUTORIAL:
			m_timeAcum += UnityEngine.Time.deltaTime;
			// Each frame closes half the remaining gap, scaled by m_timeAcum/2, so the steps grow
			// over time. Turning from 0 toward 90 at 0.5 s, the step is 45*0.25 = 11.25 degrees.
			// The turn ends within 1 degree or after 2 s, snapping to the target.
			RotationAngle += (m_angleTarget-RotationAngle)/2*(m_timeAcum/2.0f);
			
			if(Mathf.Abs(RotationAngle - m_angleTarget) < 1 || m_timeAcum > 2.0f){
				RotationAngle = m_angleTarget;
				BasicController.Instance.DispatchBasicEvent(EVENT_FACING_TARGET);
				ChangeState(STATE_IDLE);
			}
		break;
		
		case STATE_FACE_TARGET:
			m_timeAcum += UnityEngine.Time.deltaTime;
			// Linear turn over 0.5 s, truncated to whole degrees. From 350 with an offset of 20,
			// the final snap gives 370, which the setter wraps to 10.
			RotationAngle = (int)(m_intialRotationAngle + (m_angleTarget * (m_timeAcum / 0.5)));
			
			if(m_timeAcum > 0.5){
				RotationAngle = m_intialRotationAngle + m_angleTarget;
				BasicController.Instance.DispatchBasicEvent(EVENT_FACING_TARGET);
				ChangeState(STATE_IDLE);
			}
		break;
		
		case STATE_DIE:
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_DEATH, true);
				
				WorldEngine.Instance.PlaySoundFxDiePlayer();
			}
		break;
		
		case STATE_VICTORY:
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_VICTORY, true);
			}
		break;
		}
		
		UpdateShadow();
	}
	#endregion
	
	
	#region IUnit implementation
	/// <summary>
	/// Explicit IUnit members forward to the inherited Actor members.
	/// </summary>
	GameObject IUnit.Character {
		get {
			return Character;
		}
		set {
			Character = value;
		}
	}	
	int IUnit.Life {
		get {
			return Life;
		}
		set {
			Life = value;
		}
	}	
	int IUnit.State {
		get {
			return State;
		}
		set {
			State = value;
		}
	}
	event DestroyFromListEventHandler IUnit.ObjectDestroyed {
		add {
			ObjectDestroyed += value;
		}
		remove {
			ObjectDestroyed -= value;
		}
	}	
	#endregion
}
