/*
 * Drives one enemy unit as a per-frame state machine on top of Actor. Initialization fixes the
 * unit's height, builds its animation table and starts it running at its target. Outside code then
 * steers it with StopPattern, StartPattern, Freeze, Eat and ApplyDamage. Logic switches physics on
 * or off per state, decides when a hit has knocked the unit down, and resolves that hit into
 * death, a return to the player-facing post, or a reposition to a new target. It raises EnemyHit
 * on the first fall and EnemyFinishedThrow once an active throw has settled.
 */
using UnityEngine;
using Vectrosity;

public class Enemy : Actor, IUnit
{	
	public const string NAME_ENEMY = "enemy";
	public const int TYPE_ENEMY_0 = 0;
	public const int TYPE_ENEMY_1 = 1;
	public const int TYPE_ENEMY_2 = 2;
	public const int TYPE_ENEMY_3 = 3;
	public const int TYPE_ENEMY_4 = 4;
	public const int TYPE_ENEMY_5 = 5;
	public const int TYPE_ENEMY_6 = 6;
	public const int TYPE_ENEMY_7 = 7;
	public const int TYPE_ENEMY_8 = 8;
	public const int TYPE_ENEMY_9 = 9;
	public const int TYPE_ENEMY_MICHAEL = 15;

	public const int STATE_INITIALIZE = 0;
	public const int STATE_IDLE = 1;
	public const int STATE_RUN = 2;
	public const int STATE_DOWN = 3;
	public const int STATE_RECOVER = 4;
	public const int STATE_DIE = 5;
	public const int STATE_REPOSITION = 6;
	public const int STATE_REORIENTATION = 7;
	public const int STATE_FIXED = 8;
	public const int STATE_FROZEN = 9;
	public const int STATE_RUN_GAMEOVER = 10;
	public const int STATE_EAT = 11;
	
	public const float SPEED_REPOSITION = 1.0f;
	
	/// <summary>
	/// Point the unit walks toward in RUN and moves to in REPOSITION; the player's character in the
	/// game-over and fall cases.
	/// </summary>
	private GameObject m_target;
	
	/// <summary>
	/// Ground height every repositioning snaps the character back to.
	/// </summary>
	private float m_positionY;
	/// <summary>
	/// Upright facing restored by ResetPosition and SetPosition; StopPattern can capture it and
	/// IDLE strips its x and z tilt.
	/// </summary>
	private Quaternion m_rotation;
	
	public event FinishedThrowEventHandler EnemyFinishedThrow;
	public event HitEventHandler EnemyHit;
	
	/// <summary>
	/// True while a throw is being resolved; cleared exactly where EnemyFinishedThrow is raised.
	/// </summary>
	private bool m_activeThrow;	
	/// <summary>
	/// -1 means no pending damage, so STATE_DOWN falls back to WorldEngine.Instance.BallDamage.
	/// </summary>
	private int m_damageToApply;
	
	private bool m_targeted;
	
	private VectorLine m_cubeTarget;
	
	public const int ANIMATION_IDLE = 0;
	public const int ANIMATION_WALK = 1;
	public const int ANIMATION_RUN = 2;
	public const int ANIMATION_ATTACK = 3;
	public const int ANIMATION_DAMAGE = 4;
	public const int ANIMATION_DEATH = 5;
	
	private int m_money;
	
	/// <summary>
	/// Guards EnemyHit so it fires once per fall sequence; cleared by StartPattern and Freeze.
	/// </summary>
	private bool m_hitted;
	private bool m_aligned;
	private GameObject m_iceCube;
	
	private bool m_consumeHitFrozen;
	
	/// <summary>
	/// Seconds spent in IDLE, used to hold the character still for its first 0.3 s.
	/// </summary>
	private float m_timeAcumResetEnergy;
	
	public GameObject Target
	{
		get{ return m_target; }
		set{ m_target = value;}
	}
		
	public int Money
	{
		get{ return m_money; }
	}
		
	public bool Hitted
	{
		get{ return m_hitted; }
		set{ m_hitted = value;}
	}

	public bool ActiveThrow
	{
		get{ return m_activeThrow; }
		set{ m_activeThrow = value;}
	}
	
	/// <summary>
	/// The y of the position argument is ignored in favour of the fixed ground height. The six
	/// AnimationStates entries line up by index with the ANIMATION_* constants. The
	/// TYPE_ENEMY_MICHAEL list differs from the other list only in its last entry
	/// (ANIMATION_DEATH).
	/// </summary>
	public void Initialization(string pname, int type, int life, float speed, Vector3 position, int _money)
	{
		m_positionY = -7.99f;
		Init(pname, position.x, -7.99f, position.z, type, life, speed, new Vector3(2, 2, 2), true, true);
		m_damageToApply = -1;
		m_money = _money;
		
		AnimationStates = new System.Collections.Generic.List<string>();
		
		if(type != TYPE_ENEMY_MICHAEL)
		{
			AnimationStates.Add("stateID,0");
			AnimationStates.Add("stateID,1");
			AnimationStates.Add("stateID,1");
			AnimationStates.Add("stateID,2");
			AnimationStates.Add("stateID,0");
			AnimationStates.Add("stateID,4");
		}
		else
		{
			AnimationStates.Add("stateID,0");
			AnimationStates.Add("stateID,1");
			AnimationStates.Add("stateID,1");
			AnimationStates.Add("stateID,2");
			AnimationStates.Add("stateID,0");
			AnimationStates.Add("stateID,0");
		}
		
		// Registered with the interface before the first state change, so the unit is known there
		// from its first frame in RUN.
		WorldEngine.Instance.MyInterface.CreateEnemy(this);
		
		ChangeState(STATE_RUN);
	}
	
	public override void Destroy()
	{
		base.Destroy();
	}
	
	public override void OnTriggerEnter(Collider other)
	{		
		base.OnTriggerEnter(other);
	}
	
	public void SetTargeted(bool _targeted)
	{
		m_targeted = _targeted;
		
		if(!m_targeted && m_cubeTarget != null)
			m_cubeTarget.active = false;
	}
	
	/// <summary>
	/// Stores the damage first so the fall it may cause in STATE_DOWN uses this amount instead of
	/// the ball damage.
	/// </summary>
	public void ApplyDamage(Vector3 _position, int _damage, float _range, int _intensity)
	{
		m_damageToApply = _damage;
		ApplyExplosion(_position, _range, _intensity);
	}
	
	/// <summary>
	/// Only a running unit is stopped and marked as being in a throw; units in other states keep
	/// their state. Passing true captures the current facing so later resets restore it.
	/// </summary>
	public void StopPattern(bool _saveRotation)
	{
		if(m_state == STATE_RUN)
		{
			m_activeThrow = true;
			
			if(_saveRotation)
				m_rotation = Character.transform.rotation;
			ChangeAnimation(ANIMATION_IDLE, true);
			ChangeState(STATE_IDLE);
		}
		
		m_consumeHitFrozen = false;
	}
	
	/// <summary>
	/// Restarts only a unit that has settled (FIXED) or is frozen, unless forced; it is snapped to
	/// the given XZ at ground height with zero velocity and set running untargeted.
	/// </summary>
	public void StartPattern(Vector3 _position, bool _force)
	{
		if(m_state == STATE_FIXED || m_state == STATE_FROZEN || _force)
		{
			ResetPosition();
			Global.SetPosition(Character.transform, new Vector3(_position.x, m_positionY, _position.z));
			
			m_hitted = false;
			ChangeState(STATE_RUN);			
			
			SetTargeted(false);
		}
	}
	
	private void ResetPosition()
	{		
		Global.SetPosition(Character.transform, new Vector3(Character.transform.position.x, m_positionY, Character.transform.position.z));
		Character.transform.rotation = m_rotation;
		Character.rigidbody.velocity = Vector3.zero;
		Character.rigidbody.angularVelocity = Vector3.zero;
	}
	
	public void SetPosition(Vector3 _position)
	{
		Character.rigidbody.useGravity = false;
		Character.collider.isTrigger = true;
		
		Global.SetPosition(Character.transform, new Vector3(_position.x, m_positionY, _position.z));
		Character.transform.rotation = m_rotation;
		Character.rigidbody.velocity = Vector3.zero;
		Character.rigidbody.angularVelocity = Vector3.zero;
	}
	
	
	/// <summary>
	/// True for every state except FIXED, DIE, FROZEN, RUN and RUN_GAMEOVER, such as IDLE, DOWN,
	/// REPOSITION or EAT.
	/// </summary>
	public bool IsRolling()
	{
		return (m_state!=STATE_FIXED && m_state!=STATE_DIE && m_state!=STATE_FROZEN && m_state!=STATE_RUN && m_state!=STATE_RUN_GAMEOVER);
	}
	
	public void Eat()
	{		
		if(m_state != STATE_EAT)
			ChangeState(STATE_EAT);
	}
	
	public void Freeze()
	{
		m_hitted = false;
		ChangeState(STATE_FROZEN);
	}
	
	/// <summary>
	/// Any move out of FROZEN removes the ice cube and restarts the model's Animator, which
	/// SetIceCube had stopped.
	/// </summary>
	public override void ChangeState(int newState)
	{
		base.ChangeState(newState);
		
		if(newState != STATE_FROZEN && m_iceCube != null)
		{
			GameObject.DestroyObject(m_iceCube);
			m_iceCube = null;
			m_model.GetComponent<Animator>().enabled = true;
		}
	}
	
	/// <summary>
	/// Creating the cube is separate from Freeze; calling it twice keeps the first cube.
	/// </summary>
	public void SetIceCube()
	{
		if(m_iceCube == null)
		{
			m_iceCube = (GameObject)GameObject.Instantiate(WorldEngine.Instance.iceCube, Vector3.zero, new Quaternion(0,0,0,0));
			m_model.GetComponent<Animator>().enabled = false;
		}
	}
	
	public override void Logic()
	{
		base.Logic();
		
		if(m_targeted)
		{
			// 48 points for 24 segments, two points per segment, filled in by MakeCircle below.
			if(m_cubeTarget == null)
				m_cubeTarget = new VectorLine("Cube", new Vector3[48], Color.white, null, 6.0f);
			
			m_cubeTarget.active = true;
			
			// Places the ring one local y-scale below the character's centre, around its feet.
			Vector3 position = new Vector3(Character.transform.position.x, Character.transform.position.y - Character.transform.localScale.y, Character.transform.position.z);
			
			m_cubeTarget.MakeCircle(position, Vector3.up, 0.75f, 24);	
			m_cubeTarget.Draw3D();
		}
		
		if(m_iceCube != null)
		{
			Global.SetPosition(m_iceCube.transform, Character.transform.position);
		}
		
		
		switch(m_state)
		{
			
		case STATE_IDLE:
			
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_IDLE, true);
				
				// Physics is turned on here so a ball or explosion can knock the unit over while
				// it waits.
				Character.rigidbody.useGravity = true;
				Character.collider.isTrigger = false;
				
				m_timeAcumResetEnergy = 0;
				
				m_rotation.x = 0;
				m_rotation.z = 0;
				Character.transform.rotation = m_rotation;
				Character.rigidbody.velocity = Vector3.zero;
				Character.rigidbody.angularVelocity = Vector3.zero;
			}
			
			m_timeAcumResetEnergy += Time.deltaTime;
			// For the first 0.3 s in IDLE the unit is forced upright and motionless, so it starts
			// out still with gravity on.
			if(m_timeAcumResetEnergy < 0.3)
			{
				m_rotation.x = 0;
				m_rotation.z = 0;
				Character.transform.rotation = m_rotation;
				Character.rigidbody.velocity = Vector3.zero;
				Character.rigidbody.angularVelocity = Vector3.zero;
			}
			
			if(m_state == STATE_IDLE)
			{		
				Vector3 characterUp = Character.transform.localToWorldMatrix.MultiplyVector( Vector3.up ).normalized;
				
				// The unit counts as knocked over when its up axis tilts past about 25.8 degrees,
				// since acos(0.9) is about 25.8.
				if(characterUp.y < 0.9f)
					ChangeState(STATE_DOWN);
			}
			
			if(m_state == STATE_IDLE)
			{
				m_timeAcum += Time.deltaTime;
				// An idle unit that stays upright for 5 s settles into FIXED and reports an
				// unsuccessful throw (false).
				if( m_timeAcum>5.0f )
				{
					ChangeState(STATE_FIXED);
					if(m_activeThrow)
					{
						m_activeThrow = false;
						EnemyFinishedThrow(this, false);
					}
				}
			}
			
			break;
			
		case STATE_FIXED:
		
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_IDLE, true);
			}
		
			// Re-snapped every frame so a fixed unit cannot drift or tilt while its collider is a
			// trigger.
			ResetPosition();
			Character.rigidbody.useGravity = false;
			Character.collider.isTrigger = true;
		
			break;
			
		case STATE_RUN:
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_WALK, true);
				Character.rigidbody.useGravity = false;
				Character.collider.isTrigger = true;
			}
			
			if(Character.rigidbody.velocity.magnitude != 0 || Character.rigidbody.angularVelocity.magnitude != 0)
			{
				Character.rigidbody.velocity = Vector3.zero;
				Character.rigidbody.angularVelocity = Vector3.zero;
			}
			
			// Moves only while farther than one frame's step, so it stops rather than
			// overshooting. For example, speed 3 at 0.02 s per frame gives a 0.06-unit step.
			if(Global.DistanceXZ(m_target.transform.position, Character.transform.position) > m_speed*Time.deltaTime)
				Global.LogicAlineation(this, m_target, m_speed, m_speedRotation, false);
			
			if(WorldEngine.Instance.MyGameBoard.IsGameOver() && Target == WorldEngine.Instance.MyGameBoard.MyPlayer.Character)
				ChangeState(STATE_RUN_GAMEOVER);
			
			break;
			
		case STATE_RUN_GAMEOVER:
			
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_WALK, true);
				
				// A CharacterController is added only if missing, so re-entering this state never
				// stacks components.
				if(m_character.GetComponent<CharacterController>() == null)
					m_character.AddComponent("CharacterController");
				
				Character.collider.isTrigger = false;
			}
			
			if(m_lifeBar != null)
				m_lifeBar.active = false;
			
			Global.LogicAlineation(this, m_target, m_speed, m_speedRotation, true);
			
			break;
			
		case STATE_DOWN:
		
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_DAMAGE, true);
				
				// Uses explosion damage stored by ApplyDamage when present, else ball damage. The
				// sentinel is reset right away so the next fall starts from the ball damage again.
				if(m_damageToApply == -1)
					m_life -= WorldEngine.Instance.BallDamage;
				else
					m_life -= m_damageToApply;
				
				m_damageToApply = -1;
				
				WorldEngine.Instance.MyGameBoard.EnemyHasFallen = true;
				
				SetTargeted(false);
				
				if(!m_hitted)
				{
					m_hitted = true;
					
					EnemyHit(this);
				}
			}
		
			m_timeAcum += Time.deltaTime;
			
			// Resolves the fall after 2 s: life at or below zero dies. A unit targeting the player
			// settles in place and reports success; any other unit walks to its target.
			if(m_timeAcum > 2.0f)
			{
				m_damageToApply = -1;
				
				if(m_life <= 0)
					ChangeState(STATE_DIE);
				else if(m_target == WorldEngine.Instance.MyGameBoard.MyPlayer.Character)
				{
					ChangeState(STATE_FIXED);
					
					if(m_activeThrow)
					{
						m_activeThrow = false;
						EnemyFinishedThrow(this, true);
					}
				}
				else
					ChangeState(STATE_REPOSITION);
			}
			
			break;
			
		case STATE_REPOSITION:
			
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_RUN, true);
				ResetPosition();
				Character.rigidbody.useGravity = false;
				Character.collider.isTrigger = true;
				// Yaw in degrees toward the target, from atan2 of the z and x differences.
				Yaw = Mathf.Atan2((m_target.transform.position.z - Character.transform.position.z), (m_target.transform.position.x - Character.transform.position.x))*Mathf.Rad2Deg;
			}
			
			if(Character.rigidbody.velocity.magnitude != 0 || Character.rigidbody.angularVelocity.magnitude != 0)
			{
				Character.rigidbody.velocity = Vector3.zero;
				Character.rigidbody.angularVelocity = Vector3.zero;
			}
			
			float distance = Global.DistanceAbsoluteXZ(m_target.transform.position, Character.transform.position);
			
			Global.LogicAlineation(this, m_target, 10, m_speedRotation, false);
			
			m_timeAcum += Time.deltaTime;
			
			// Arrival threshold scales with frame time; at 0.016 s per frame it is 0.32 units.
			// After 5 s the unit is placed on the target anyway.
			if( distance <= 20*Time.deltaTime || m_timeAcum > 5 )
			{
				Global.SetPosition(Character.transform, new Vector3(m_target.transform.position.x, m_positionY, m_target.transform.position.z));
				
				ChangeState(STATE_REORIENTATION);
			}
			
			break;
			
		case STATE_REORIENTATION:
			
			// Turns toward the player without moving, speed -1. It settles once the absolute value
			// returned drops below 1 or after one second.
			float forwardEnemy = Mathf.Abs(Global.LogicAlineation(this, WorldEngine.Instance.MyGameBoard.MyPlayer.Character, -1, m_speedRotation, false));
			m_timeAcum += Time.deltaTime;
			if( forwardEnemy < 1.0f || m_timeAcum > 1.0f )
			{
				ChangeState(STATE_FIXED);
				
				if(m_activeThrow)
				{
					m_activeThrow = false;
					EnemyFinishedThrow(this, true);
				}
			}
			
			break;
			
		case STATE_FROZEN:
			
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_IDLE, true);
				ResetPosition();
				Character.rigidbody.useGravity = true;
				Character.collider.isTrigger = false;
			}
			
			Vector3 characterUpFrozen = Character.transform.localToWorldMatrix.MultiplyVector( Vector3.up ).normalized;
			
			if(characterUpFrozen.y < 0.9f)
				ChangeState(STATE_DOWN);
			
			if(m_state == STATE_FROZEN)
			{		
				m_timeAcum += Time.deltaTime;
				// Stays frozen indefinitely; every 2 s the timer restarts, and a pending throw is
				// reported once as unsuccessful.
				if( m_timeAcum>2.0f )
				{
					m_timeAcum = 0;
					
					if(m_activeThrow)
					{
						m_activeThrow = false;
						EnemyFinishedThrow(this, false);
					}
				}
			}
		
			break;
			
		case STATE_DIE:
			
			if(m_iterator == 1)
			{		
				// Unlike the other call sites, this one checks for subscribers before raising
				// EnemyFinishedThrow.
				if(m_activeThrow)
				{
					m_activeThrow = false;
					if(EnemyFinishedThrow != null)
						EnemyFinishedThrow(this, true);
				}
				
				GameObject.Instantiate(WorldEngine.Instance.explodeEnemy, Character.transform.position, Quaternion.identity);
				
				if(m_cubeTarget != null)
				{
					// The target ring is released here, before Destroy, when the unit dies.
					VectorLine.Destroy(ref m_cubeTarget);
					m_cubeTarget = null;
				}
				
				Destroy();
			}
			
			break;
			
		case STATE_EAT:
			
			if(m_iterator == 1)
			{
				ChangeAnimation(ANIMATION_ATTACK, true);
				
				if(m_character.GetComponent<CharacterController>() == null)
					m_character.AddComponent("CharacterController");
				
			}
			
			if(m_lifeBar != null)
				m_lifeBar.active = false;
			
			Global.LogicAlineation(this, m_target, 0, m_speedRotation, true);
			
			break;
		}
		
		// The life bar is not drawn for dying or eating units; the shadow is updated in every
		// state.
		if(m_state!=STATE_DIE && m_state!=STATE_EAT)
			DrawLifeBar();
		
		UpdateShadow();
	}
	
	/// <summary>
	/// Explicit IUnit members forward to the matching Actor members.
	/// </summary>
	GameObject IUnit.Character
	{
		get
		{
			return Character;
		}
		set
		{
			Character = value;
		}
	}
	int IUnit.Life
	{
		get
		{
			return Life;
		}
		set
		{
			Life = value;
		}
	}
	int IUnit.State
	{
		get
		{
			return State;
		}
		set
		{
			State = value;
		}
	}
	event DestroyFromListEventHandler IUnit.ObjectDestroyed
	{
		add
		{
			ObjectDestroyed += value;
		}
		remove
		{
			ObjectDestroyed -= value;
		}
	}
}
