using UnityEngine;

public class Ball : Actor
{
	public const string NAME_BALL = "ball";
	
	public const int STATE_NULL = -1;
	public const int STATE_FLY = 0;
	
	// Roll: a thrown ball rolls at SPEED_THROW; a ball born from another rolling ball (velocity) at SPEED_ROLL
	public const float SPEED_THROW = 20.0f;
	public const float SPEED_ROLL = 35.0f;
	
	// The zombies start 50 units out, a wave's last row stands up to 15 behind its first and the ice pushes
	// a wave back about 15 more: the run ends past the farthest a wave can stand
	public const float DISTANCE_END = 85.0f;
	
	// Reach on the floor (a zombie's half width and the ball's) and the push that knocks down
	public const float REACH = 2.0f;
	public const float REACH_BIG = 3.0f;
	public const int FORCE_ROLL = 1000;
	public const int FORCE_BLAST = 2000;
	
	// No blast damage: the zombie knocked down by the roll takes WorldEngine.BallDamage
	public const int DAMAGE_ROLL = -1;
	
	// Three ball: the three balls fan out ahead
	public const float THREE_ANGLE = 20.0f;
	public const float THREE_DISTANCE = 20.0f;
	
	// The press makes the ball jump where it is; its power goes off as it lands (after the 0.3 s
	// a zombie just stopped spends standing still, see Enemy STATE_IDLE)
	public const float JUMP_TIME = 0.5f;
	public const float JUMP_HEIGHT = 2.0f;
	
	/// <summary>
	/// The ball keeps its start height; Logic pins y to this except during the jump.
	/// </summary>
	private float m_positionY;
	private Vector3 m_direction;
	private float m_reach;
	private bool m_follow;
	private bool m_actionApplied;
	private bool m_stopped;
	private bool m_sleeping;
	private bool m_targetBallReached;
	private Enemy m_targetEnemy;
	private float m_jumpTime;
	
	#region Initialization
	public void Initialization(int type, Vector3 origin, Vector3 target, bool follow, bool velocity)
	{
		m_positionY = origin.y;
		// Life 0 and the (-1,-1,-1) scale keep the prefab's scale and give the ball no hearts.
		Init(NAME_BALL, origin.x, origin.y, origin.z, type, 0, velocity ? SPEED_ROLL : SPEED_THROW, new Vector3(-1, -1, -1), true, false);
		
		// Heading on the floor; the player's facing when the target is under the ball
		m_direction = new Vector3(target.x - origin.x, 0, target.z - origin.z);
		if(m_direction.magnitude < 0.01f)
		{
			Vector3 forward = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.forward;
			m_direction = new Vector3(forward.x, 0, forward.z);
		}
		m_direction.Normalize();
		
		// BallDamage is shared: the last ball initialized sets it for every roll.
		WorldEngine.Instance.BallDamage = BallManager.Instance.DamageBalls[type];
		
		m_reach = (type == BallManager.BALL_BIG) ? REACH_BIG : REACH;
		m_follow = follow;
		m_actionApplied = false;
		m_stopped = false;
		m_sleeping = false;
		m_targetBallReached = false;
		m_targetEnemy = null;
		
		if(type == BallManager.BALL_GUIDED)
		{
			m_targetEnemy = NextTargetEnemy();
		}
		
		if(m_follow)
		{
			WorldEngine.Instance.MyCamera.FollowBall(Character.transform);
		}
		
		// Last, so heading, reach and target are ready before the first Logic.
		ChangeState(STATE_FLY);
	}
	#endregion
	
	#region Actions
	// A press while it flies, once: the ball with a power jumps
	public void ApplyAction()
	{
		if(m_state != STATE_FLY || m_actionApplied)
		{
			return;
		}
		m_actionApplied = true;
		m_stopped = false;
		
		// Other types only use up the press and release a stop; they get no jump or power.
		if(m_type == BallManager.BALL_EXPLODE || m_type == BallManager.BALL_NUCLEAR || m_type == BallManager.BALL_THREE)
		{
			m_jumpTime = JUMP_TIME;
		}
	}
	
	// Landed from the jump
	private void ApplyPower()
	{
		switch(m_type)
		{
		case BallManager.BALL_EXPLODE:
			Blast(BallManager.EXPLOSION_DAMAGE_NORMAL, BallManager.BALL_RANGE_EXPLODE, WorldEngine.Instance.ballNormalExplosionFX);
			break;
			
		case BallManager.BALL_NUCLEAR:
			Blast(BallManager.EXPLOSION_DAMAGE_NUCLEAR, BallManager.BALL_RANGE_NUCLEAR, WorldEngine.Instance.ballNuclearExplosionFX);
			break;
			
		case BallManager.BALL_THREE:
			Split();
			break;
		}
	}
	
	// The ice has frozen a wave: the ice ball is done
	public void DestroyIce()
	{
		if(m_state != STATE_FLY)
		{
			return;
		}
		ShowFX(WorldEngine.Instance.ballIceExplosionFX);
		EndRun(true);
	}
	
	// Stays where it is until the press (ApplyAction)
	public void StopBall()
	{
		m_stopped = true;
	}
	
	public void SleepBall()
	{
		m_sleeping = true;
	}
	
	public void WakeUpBall()
	{
		m_sleeping = false;
	}
	
	private void Blast(int _damage, float _range, GameObject _fx)
	{
		WorldEngine.Instance.MyGameBoard.EnemyManager.ApplyExplosion(Character.transform.position, _damage, _range, FORCE_BLAST);
		WorldEngine.Instance.PlaySoundFxExplosion();
		ShowFX(_fx);
		EndRun(true);
	}
	
	// Three balls from here, fanned ahead; the middle one takes the camera
	private void Split()
	{
		Vector3 position = Character.transform.position;
		float heading = Mathf.Atan2(m_direction.z, m_direction.x);
		
		ShowFX(WorldEngine.Instance.ballThreeExplosionFX);
		
		for(int i = 0; i < 3; i++)
		{
			// Headings are −20°, 0° and +20° from the current one, with each target 20 units out
			// at the ball's own height.
			float angle = heading + (i - 1) * THREE_ANGLE * Mathf.Deg2Rad;
			Vector3 target = new Vector3(position.x + Mathf.Cos(angle) * THREE_DISTANCE, m_positionY, position.z + Mathf.Sin(angle) * THREE_DISTANCE);
			WorldEngine.Instance.MyGameBoard.AskForBall(position, target, BallManager.BALL_THREE, m_follow && i == 1, true, i);
		}
		
		// Not over: the new balls carry on, so the camera and the zombies' manager are left to
		// them.
		EndRun(false);
	}
	
	// The run is over (_throwOver: no ball of this throw goes on). The camera goes back to the player; and the
	// zombies' manager, if still waiting for this throw with no wave left to tell it (none out, or all done), goes on
	private void EndRun(bool _throwOver)
	{
		ChangeState(STATE_NULL);
		if(_throwOver)
		{
			if(m_follow)
			{
				WorldEngine.Instance.MyCamera.FollowPlayer(true);
			}
			
			EnemyManager manager = WorldEngine.Instance.MyGameBoard.EnemyManager;
			if(manager.State == EnemyManager.STATE_BALL)
			{
				manager.StartPatterns(false);
			}
		}
		Destroy();
	}
	
	private void ShowFX(GameObject _fx)
	{
		if(_fx != null)
		{
			GameObject.Instantiate(_fx, Character.transform.position, Quaternion.identity);
		}
	}
	#endregion
	
	#region Steering
	// The next enemy the guided ball visits, skipping the ones already gone
	private Enemy NextTargetEnemy()
	{
		Enemy enemy = WorldEngine.Instance.PopTargetEnemy();
		// An enemy whose Character is null is already gone and is skipped.
		while(enemy != null && enemy.Character == null)
		{
			enemy = WorldEngine.Instance.PopTargetEnemy();
		}
		return enemy;
	}
	
	private void Steer()
	{
		Vector3 position = Character.transform.position;
		
		if(m_targetEnemy != null && m_targetEnemy.Character == null)
		{
			m_targetEnemy = NextTargetEnemy();
		}
		
		if(m_targetEnemy != null)
		{
			// Reached: it is knocked down by this roll, go for the next one
			if(Global.DistanceXZ(position, m_targetEnemy.Character.transform.position) < m_reach)
			{
				m_targetEnemy.SetTargeted(false);
				ShowFX(WorldEngine.Instance.ballGuidedExplosionFX);
				m_targetEnemy = NextTargetEnemy();
			}
			if(m_targetEnemy != null)
			{
				HeadFor(m_targetEnemy.Character.transform.position);
			}
		}
		else if(!m_targetBallReached && WorldEngine.Instance.TargetBall != null)
		{
			// The tutorial's focus on a wave: roll to it, then on past it
			if(Global.DistanceXZ(position, WorldEngine.Instance.TargetBall.transform.position) < m_reach)
			{
				m_targetBallReached = true;
			}
			else
			{
				HeadFor(WorldEngine.Instance.TargetBall.transform.position);
			}
		}
	}
	
	private void HeadFor(Vector3 _goal)
	{
		Vector3 direction = new Vector3(_goal.x - Character.transform.position.x, 0, _goal.z - Character.transform.position.z);
		// Below 0.01 the old heading is kept rather than normalizing a near-zero vector.
		if(direction.magnitude > 0.01f)
		{
			direction.Normalize();
			m_direction = direction;
		}
	}
	#endregion
	
	#region Update
	public override void Logic()
	{
		base.Logic();
		
		switch(m_state)
		{
		case STATE_FLY:
			
			// A stopped or sleeping ball also freezes mid-jump; the power waits for it to resume.
			if(m_stopped || m_sleeping)
			{
				break;
			}
			
			// In the air after the press, up and down where it was
			if(m_jumpTime > 0)
			{
				m_jumpTime = Mathf.Clamp(m_jumpTime - Time.deltaTime, 0, JUMP_TIME);
				// Height is 2·sin(π·t/0.5): 0 at the press, a peak of 2 at t = 0.25, and 0 again
				// at t = 0. The clamp makes t reach exactly 0, so ApplyPower runs once.
				Global.SetPosition(Character.transform, new Vector3(Character.transform.position.x, m_positionY + JUMP_HEIGHT * Mathf.Sin(Mathf.PI * m_jumpTime / JUMP_TIME), Character.transform.position.z));
				if(m_jumpTime == 0)
				{
					ApplyPower();
				}
				break;
			}
			
			Steer();
			
			Vector3 position = Character.transform.position + m_direction * (m_speed * Time.deltaTime);
			Global.SetPosition(Character.transform, new Vector3(position.x, m_positionY, position.z));
			
			// Knock down what it reaches; the zombies' own logic does the rest
			WorldEngine.Instance.MyGameBoard.EnemyManager.ApplyExplosion(Character.transform.position, DAMAGE_ROLL, m_reach, FORCE_ROLL);
			
			// Past the zombies' ring (with no guided target left): the run is over
			if(m_targetEnemy == null && Global.DistanceXZ(Character.transform.position, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position) > DISTANCE_END)
			{
				ShowFX(WorldEngine.Instance.explodeBall);
				EndRun(true);
			}
			
			break;
		}
		
		// EndRun leaves STATE_NULL and destroys the character, so the shadow is updated only while
		// the ball still flies.
		if(m_state == STATE_FLY)
		{
			UpdateShadow();
		}
	}
	#endregion
}
