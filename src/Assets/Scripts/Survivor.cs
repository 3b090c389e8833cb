/*
 * Drives a survivor that first settles onto the ground, then runs toward the player. It stops in
 * fear while enemy patterns are close to its initial angle, and flees if that fear outlasts its
 * timer. Touching the player plays an effect, credits its money through the interface and removes
 * it. Fleeing more than 60 units away also removes it. Initialization must run before Logic, since
 * it sets the timer, the money and the animation names.
 */
using UnityEngine;
using System.Collections.Generic;

public class Survivor : Actor, IUnit{
	
	public const string NAME_SURVIVOR = "survivor";
	public const int STATE_INITIALIZE					= 0;
	public const int STATE_SCARED		 				= 1;
	public const int STATE_RUN						 	= 2;
	public const int STATE_ESCAPE 						= 3;
	public const int STATE_NULL							= -1;
	
	public const int ANIMATION_IDLE 					= 0;
	public const int ANIMATION_SCARED					= 1;
	public const int ANIMATION_RUN						= 2;
	
	/// <summary>
	/// Point the survivor flees to. It starts at the player's position and is replaced by Escape.
	/// </summary>
	Vector3 m_target;
	float m_positionY;
	/// <summary>
	/// Scare timer length in seconds, taken from the life argument and compared against m_timeAcum.
	/// </summary>
	int m_scareTime;
	float m_initialAngle;
	/// <summary>
	/// Whole seconds left on the scare countdown, or -1 after DestroyText.
	/// </summary>
	float m_leftTime;
	int m_money;
	
	public float InitialAngle{
		set{
			m_initialAngle = value;	
		}
		get{
			return m_initialAngle;	
		}
	}
	
	public float LeftTime{
		get{
			return m_leftTime;
		}
	}
	
	public int Money{
		get{
			return m_money;	
		}
	}
	
	#region Initialization
	public void Initialization(string pname, int type, int life, float speed, Vector3 position, int _money){
		Init(pname, position.x, position.y, position.z, type, life, speed, new Vector3(2.0f, 2.0f, 2.0f), true, true);
		m_scareTime = life;
		 m_money = _money;
		m_target = new Vector3(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.x,WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.y,WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.z);
		
		// Idle, Damage01 and Run follow the order of the ANIMATION_ constants.
		AnimationStates = new List<string>();
		AnimationStates.Add("Idle");
		AnimationStates.Add("Damage01");
		AnimationStates.Add("Run");
		
		ChangeState(STATE_INITIALIZE);
	}
	#endregion

	#region Update
	public override void Destroy(){
		base.Destroy();
	}
	
	public override void OnTriggerEnter(Collider other) {
		
		base.OnTriggerEnter(other);
		
		// Touching the player rescues the survivor: its money is credited and STATE_NULL leads
		// Logic to destroy it.
		if(m_nameObjectCollided == Player.NAME_PLAYER){
			WorldEngine.Instance.PlaySoundFxSurvivor();
			Instantiate(WorldEngine.Instance.survivorExplosionFX,m_character.transform.position, Quaternion.identity);
			WorldEngine.Instance.MyInterface.AddSurvivor(m_money);
			ChangeState(STATE_NULL);
		}
	}
	#endregion
	
	#region IUnit implementation
	public void ApplyDamage(Vector3 _position, int _damage, float _range, int _intensity){
		
		Debug.Log("Enemy::ApplyDamage::_position=" + _position.ToString());
		
		ApplyExplosion(_position,_range,_intensity);
	}	
	#endregion
	
	#region Functions
	public void Escape(){
		Vector3 position = Character.transform.position;
		Vector3 playerPosition = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position;
				
		// Adding PI turns the heading from the survivor toward the player into the opposite
		// heading, away from the player.
		float angle = (Mathf.Atan2(playerPosition.z - position.z, playerPosition.x - position.x)+Mathf.PI);

		Vector2 direction = Global.AngleToNormal(angle);
		
		// The target lies 100 units along that heading. AngleToNormal's y component moves x and
		// its x component moves z.
		m_target = new Vector3(position.x + (direction.y*100f),position.y,position.z + (direction.x*100f));
		
		ChangeState(STATE_ESCAPE);	
	}
	
	public override void DestroyText(){
		base.DestroyText();
		m_leftTime = -1;
	}
	
	
	public override void Logic(){
		
		base.Logic();
		
		// In the three-strikes tutorial, the survivor dialog is requested on every frame in which
		// all these conditions hold.
		if(Global.GameMode == Global.GAME_MODE_3_STRIKES && Global.Level == Global.LEVEL_TUTORIAL && m_state!=STATE_INITIALIZE && WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER && BallManager.Instance.TutorialSurvivor()){
			WorldEngine.Instance.DialogSurvivor();
		}
		switch(m_state){
		case STATE_INITIALIZE:
			// While settling, gravity and a non-trigger collider drop the survivor onto the
			// ground. After more than 20 iterations, its resting height is stored and it is
			// registered with the interface.
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_IDLE, true);
				m_character.rigidbody.useGravity = true;
				m_character.collider.isTrigger = false;
			}
			
			if(m_iterator > 20){
				
				m_positionY = m_character.transform.position.y;
				
				WorldEngine.Instance.MyInterface.CreateSurvivor(this);
				ChangeState(STATE_RUN);
			}
			
			break;
		
		case STATE_RUN:
			// Running uses no gravity and a trigger collider, so touching the player reaches
			// OnTriggerEnter. Leftover physics velocity is zeroed each frame, leaving
			// LogicAlineation to move it.
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_RUN, true);
				m_character.rigidbody.useGravity = false;
				m_character.collider.isTrigger = true;
				DestroyText();
			}
			
			if(m_character.rigidbody.velocity.magnitude != 0 || m_character.rigidbody.angularVelocity.magnitude != 0){
				m_character.rigidbody.velocity = Vector3.zero;
				m_character.rigidbody.angularVelocity = Vector3.zero;			
			}
			
			Global.LogicAlineation(this, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, m_speed, m_speedRotation, false);
			if(WorldEngine.Instance.MyGameBoard.EnemyManager.CheckPatternsClose(m_initialAngle)){
					ChangeState(STATE_SCARED);
			}
		break;
		
		case STATE_SCARED:
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_SCARED, true);
			}
			Global.LogicAlineation(this, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position, 0, m_speedRotation, false);
			m_timeAcum+=Time.deltaTime;
			// Example: with scareTime 5, after 1.3 s the label shows floor(3.7) = 3. Once
			// m_timeAcum passes 5, it escapes and returns at once, skipping the label and the
			// pattern check.
			if(m_timeAcum>m_scareTime){
				Escape();
				return;
			}
			m_leftTime = Mathf.Floor((m_scareTime-m_timeAcum));
			DrawText(m_leftTime.ToString());
			if(!WorldEngine.Instance.MyGameBoard.EnemyManager.CheckPatternsClose(m_initialAngle)){
				ChangeState(STATE_RUN);
			}
		break;
		
		case STATE_ESCAPE:
			if(m_iterator==1){
				ChangeAnimation(ANIMATION_RUN, true);
				m_character.rigidbody.useGravity = false;
				m_character.collider.isTrigger = true;
				DestroyText();
			}
			Global.LogicAlineation(this, m_target, m_speed, m_speedRotation, false);
			float distance = Global.DistanceAbsoluteXZ(m_character.transform.position,WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position);
			// Removed once it is more than 60 units from the player in XZ.
			if(distance > 60){
				ChangeState(STATE_NULL);	
			}
		break;
		
		case STATE_NULL:
			if(m_iterator==1){
				Destroy();
			}
		break;
		}
		
		UpdateShadow();
	}
	#endregion
	
	#region IUnit implementation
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
