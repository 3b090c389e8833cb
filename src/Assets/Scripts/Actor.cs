/*
 * Character behaviour on top of StateManager: it holds identity, life, speed, direction and
 * facing, and drives the world-space extras drawn around the character. One of the Init variants
 * must run first, because it binds Character to this component's GameObject, which every later
 * method reads. UpdateVision, DrawLifeBar, DrawText and UpdateShadow create their objects on first
 * call and only reposition them on later calls. Destroy releases whichever of those exist, raises
 * ObjectDestroyed with the character, then destroys it. Vision checks combine Global.IsInsideCone
 * with a physics raycast from the character's position.
 */
using UnityEngine;
using System.Collections.Generic;

public class Actor : StateManager
{
	public const float HEIGHT = 0;
	
	// Model
	protected GameObject m_character;
	protected int m_id;
	protected int m_type;
	protected int m_life;
	protected int m_initialLife;
	protected float m_speed;
	protected float m_speedMovement = 5;
	protected float m_speedRotation = .25f;
	/// <summary>
	/// Falling velocity built up by UpdateGravity while airborne and reset to zero on landing.
	/// </summary>
	protected Vector3 m_gravity = Vector3.zero;
	/// <summary>
	/// Raised by Destroy with the character object just before that object is destroyed.
	/// </summary>
	public event DestroyFromListEventHandler ObjectDestroyed;
	/// <summary>
	/// -1 means no direction yet; the Init variants set it so the first Direction assignment
	/// records no previous value.
	/// </summary>
	private int m_direction;
	private int m_previousDirection;
	
	
	// Life
	protected GameObject m_shadow;
	/// <summary>
	/// One heart per full 100 of initial life, created by DrawLifeBar; m_halfHearts has the same
	/// length and indexes.
	/// </summary>
	protected GameObject[] m_hearts;
	protected GameObject[] m_halfHearts;

	
	// Rotation
	protected bool m_isRotable;
	protected bool m_isPieceCellBoard;
	
	// Model
	protected GameObject m_model;
	/// <summary>
	/// Index of the last animation requested, compared by ChangeAnimation to skip restarting a
	/// looping animation.
	/// </summary>
	protected int m_animation;
	/// <summary>
	/// With an Animator each entry is "parameter,value" and the value is parsed as an int;
	/// otherwise each entry is a legacy animation clip name.
	/// </summary>
	public List<string> AnimationStates = null;
	
	
	// Vision
	protected bool m_enableVision;
	protected float m_yaw;
	/// <summary>
	/// Offset added to the rotation applied in the Yaw setter; changing it takes effect only on the
	/// next Yaw assignment.
	/// </summary>
	protected float m_yawAdditional;
	protected float m_angleView = 35;
	protected float m_viewDistance = 700000;
	/// <summary>
	/// Created once by InitVision and reused by every UpdateVision call.
	/// </summary>
	protected LineRenderer m_lineRenderer;
	protected int m_lengthOfLineRenderer = 4;
	protected Color m_c1 = Color.yellow;
	protected Color m_c2 = Color.red;
	
	
	// LifeBar
	protected Vectrosity.VectorLine m_lifeBar;
	
	// Movement Free
	protected Vector3 m_vectorDirection;
	/// <summary>
	/// Target stored by SetMovementFree; m_vectorDirection is the unit vector toward it.
	/// </summary>
	protected Vector3 m_goalMovement;
	
	// Collision
	protected string m_nameObjectCollided;
	
	// Text
	GameObject m_text;
	
	public GameObject Character {
		get {
			return m_character;
		}
		set {
			m_character = value;
		}
	}
	
	public bool EnableVision {
		get {
			return m_enableVision;
		}
		set {
			m_enableVision = value;
		}
	}
	
	/// <summary>
	/// Yaw is in degrees; the character turns to -Yaw + YawAdditional about the vertical axis, so
	/// Yaw 90 with no offset gives a Y rotation of -90.
	/// </summary>
	public float Yaw {
		get {
			return m_yaw;
		}
		set {
			m_yaw = value;
			m_character.transform.eulerAngles = new Vector3(0, -m_yaw + m_yawAdditional, 0);
		}
	}
	
	public float YawAdditional {
		get {
			return m_yawAdditional;
		}
		set {
			m_yawAdditional = value;
		}
	}
	
	public int Id {
		get {
			return m_id;
		}
		set {
			m_id = value;
		}
	}
	
	public int Type {
		get {
			return m_type;
		}
		set {
			m_type = value;
		}
	}
	
	public int Life {
		get {
			return m_life;
		}
		set {
			m_life = value;
		}
	}
	
	public float Speed {
		get {
			return m_speed;
		}
		set {
			m_speed = value;
		}
	}
	
	public bool IsPieceCellBoard {
		get {
			return m_isPieceCellBoard;
		}
		set {
			m_isPieceCellBoard = value;
		}
	}
	
	/// <summary>
	/// The current value moves into PreviousDirection unless it is still the -1 sentinel, so
	/// setting 2 then 3 leaves PreviousDirection 2, Direction 3.
	/// </summary>
	public int Direction {
		get {
			return m_direction;
		}
		set {
			if(m_direction != -1)
			{
				m_previousDirection = m_direction;
			}
			m_direction = value;
		}
	}
	
	public int PreviousDirection {
		get {
			return m_previousDirection;
		}
		set {
			m_previousDirection = value;
		}
	}
	
	
	// Init
	public virtual void Init(string name, float x, float y, float z, int type, int life, float speed, Vector3 scale, bool isRotable, bool isAnimated) 
	{
		// Character
		Character = base.gameObject;
		Character.name = name;
		base.gameObject.name = name;
		m_type = type;
		m_life = life;
		m_initialLife = life;
		m_speed = speed;
		// An x scale of -1 is the sentinel for keeping the object's existing scale.
		if(scale.x!=-1)
		{
			SetScale(scale.x,scale.y,scale.z);
		}
		Global.SetPosition(Character.transform, new Vector3(x,y,z));
		
		// Direction
		m_direction = -1;
		
		// Rotation
		m_isRotable = isRotable;
		// All Init variants also reset Direction to -1 and the yaw and yaw offset to 0.
		m_isPieceCellBoard = false;
		
		// Vision
		m_yaw = 0;
		m_yawAdditional = 0;
	}
	
	// Init free movement
	public virtual void InitFree(string name, float x, float y, float z, int type, int life, int speed, Vector3 scale, bool isRotable, bool isAnimated) 
	{
		// Character
		Character = base.gameObject;
		Character.name = name;
		base.gameObject.name = name;
		m_type = type;
		m_life = life;
		m_initialLife = life;
		m_speed = speed;
		// Unlike Init, scale is always applied here, with no -1 sentinel.
		SetScale(scale.x,scale.y,scale.z);
		Global.SetPosition(Character.transform, new Vector3(x,y,z));
		
		// Direction
		m_direction = -1;
		
		// Rotation
		m_isRotable = isRotable;
		m_isPieceCellBoard = false;
		
		// Vision
		m_yaw = 0;
		m_yawAdditional = 0;
	}
	
	public virtual void InitMine(string name, float x, float y, float z, int type, int life, int speed, Vector3 scale, bool isRotable, bool isAnimated) 
	{
		// Character
		Character = base.gameObject;
		Character.name = name;
		base.gameObject.name = name;
		m_type = type;
		m_life = life;
		m_initialLife = life;
		m_speed = speed;
		// No scale is applied in this variant; the object keeps its current scale.
		Global.SetPosition(Character.transform, new Vector3(x,y,z));
		
		// Direction
		m_direction = -1;
		
		// Rotation
		m_isRotable = isRotable;
		m_isPieceCellBoard = false;
		
		// Vision
		m_yaw = 0;
		m_yawAdditional = 0;
	}
	
	// Destroy
	public virtual void Destroy()
	{
		// Each extra is released only if it was created, so Destroy works whether or not the
		// drawing helpers ever ran.
		if(m_lifeBar!=null)
		{
			Vectrosity.VectorLine.Destroy(ref m_lifeBar);
		}
		
		if(m_text!=null)
		{
			GameObject.DestroyObject(m_text);
		}
		if(m_shadow!=null)
		{
			GameObject.DestroyObject(m_shadow);
		}
		if(m_hearts!=null)
		{
			for (int i = 0; i < m_hearts.Length; i++) {
				GameObject.DestroyObject(m_hearts[i]);
			}
			m_hearts = null;
		}
		if(m_halfHearts!=null)
		{
			for (int i = 0; i < m_halfHearts.Length; i++) {
				GameObject.DestroyObject(m_halfHearts[i]);
			}
			m_halfHearts = null;
		}
		m_text = null;
		// The event goes out before DestroyObject, so subscribers receive the character while it
		// is still a live object.
		ObjectDestroyed(Character);
		GameObject.DestroyObject(Character);
	}
	
	// SetScale
	public void SetScale(float x, float y, float z)
	{
		Character.transform.localScale = new Vector3(x,y,z);
	}
	
	// Change States
	public override void ChangeState(int newState)
	{
		base.ChangeState(newState);
	}
	
	// Change
	protected void ChangeAnimation(int _animation, bool _isLoop)
	{
		// A looping animation that is already current is left running; a one-shot one is restarted
		// even if it is the current one.
		if(m_animation!=_animation || !_isLoop)
		{
			m_animation = _animation;
			if(AnimationStates!=null)
			{
				if(AnimationStates.Count>0)
				{
					// Indexes outside AnimationStates are ignored, though m_animation still
					// records them.
					if(_animation<AnimationStates.Count)
					{
						// The child named "Model" is looked up only until it is found, then
						// cached.
						if(m_model==null)
						{
							Transform model = m_character.transform.Find("Model");
							if(model!=null)
							{
								m_model = model.gameObject;
							}
						}
						if(m_model!=null)
						{
							// A model with an Animator gets an integer parameter set; one without
							// uses the legacy Animation component, stopping all other clips.
							Animator animator = m_model.GetComponent<Animator>();
							if(animator!=null)
							{
								string animationState = AnimationStates[m_animation];
								string[] animationStatePair = animationState.Split(',');
								animator.SetInteger(animationStatePair[0], int.Parse(animationStatePair[1]));
							}
							else
							{
								m_model.animation[AnimationStates[m_animation]].wrapMode = _isLoop ? WrapMode.Loop : WrapMode.Once;
								m_model.animation.Play(AnimationStates[m_animation], PlayMode.StopAll);
							}
						}
					}
				}
			}
		}
	}
	
	public virtual void OnTriggerEnter(Collider collision)
	{
		// Only the name of the last object whose trigger was entered is kept; each new trigger
		// overwrites it.
		m_nameObjectCollided = collision.gameObject.name;
	}
	
	// Goal Movement Free
	public void SetMovementFree(float x, float y, float z)
	{
		m_goalMovement = new Vector3(x,y,z);
		
		float vectorX = m_goalMovement.x - m_character.transform.position.x;
		float vectorY = m_goalMovement.y - m_character.transform.position.y;
		float vectorZ = m_goalMovement.z - m_character.transform.position.z;
		m_vectorDirection = new Vector3(vectorX, vectorY, vectorZ);
		// Unity's Normalize gives a zero vector when the goal equals the current position.
		m_vectorDirection.Normalize();
	}
	#region VISION
	// Initialize vision of the enemy
	private void InitVision()
	{
		// Runs on every UpdateVision call but builds the renderer only once.
		if(m_lineRenderer == null)
		{
			m_lineRenderer = gameObject.AddComponent<LineRenderer>();
			m_lineRenderer.material = new Material (Shader.Find("Particles/Additive"));
			m_lineRenderer.SetColors(m_c1, m_c2);
			m_lineRenderer.SetWidth(0.2f, 0.2f);
			// Four vertices: origin, left edge, right edge and back to origin, which outlines the
			// view cone as a closed triangle.
			m_lineRenderer.SetVertexCount(m_lengthOfLineRenderer);
		}
	}
	
	// Update the vision of the enemy
	public void UpdateVision(float viewDistance, float angleView)
	{
		InitVision();
		
		Vector3 origin = new Vector3(m_character.transform.position.x, m_character.transform.position.y, m_character.transform.position.z);
		m_lineRenderer.SetPosition(0, origin);
		
		// Edge points lie viewDistance away at Yaw ± angleView degrees in the XZ plane, one unit
		// above the origin; Yaw 0 and angle 35 put the left edge at cos 35 along X and sin 35
		// along Z.
		Vector3 dirL = new Vector3(origin.x + viewDistance * Mathf.Cos((Yaw + angleView) * Mathf.Deg2Rad), origin.y + 1, origin.z + viewDistance * Mathf.Sin((Yaw + angleView) * Mathf.Deg2Rad));
		m_lineRenderer.SetPosition(1, dirL);
		
		Vector3 dirR = new Vector3(origin.x + viewDistance * Mathf.Cos((Yaw - angleView) * Mathf.Deg2Rad), origin.y + 1, origin.z + viewDistance * Mathf.Sin((Yaw - angleView) * Mathf.Deg2Rad));
		m_lineRenderer.SetPosition(2, dirR);
		
		m_lineRenderer.SetPosition(3, origin);
		
		
	}
	
	public GameObject CheckGoalVisible(Vector3 goalPosition, float viewDistance, float angleView)
	{		
		// Initialize
		Vector3 origin = new Vector3(m_character.transform.position.x, m_character.transform.position.y, m_character.transform.position.z);
		
		// The ray is cast only when the point lies inside the view cone; otherwise the result is
		// null.
		if(Global.IsInsideCone(this, goalPosition, viewDistance, angleView))
		{
			// Cast a ray from enemy to goal
			Ray ray = new Ray();
			ray.origin = origin;
			Vector3 target = new Vector3(goalPosition.x - origin.x, goalPosition.y - origin.y, goalPosition.z - origin.z);
			target.Normalize();
			ray.direction = target;
			
			Debug.DrawRay(ray.origin, ray.direction * 100, Color.green);
			
			RaycastHit hit;
			hit = new RaycastHit();
			
			// There is an object or character
			if(Physics.Raycast(ray, out hit, float.PositiveInfinity))
			{
				// Collision with goal
				return hit.collider.gameObject;
			}
			// When the ray hits, the first collider along it is returned, whatever object it
			// belongs to; otherwise the result is null.
			return null;
		}
		return null;
	}
	
	/// <summary>
	/// Returns the goal only when it is inside the cone and is the first collider hit by the ray
	/// toward it; a hit on anything else ends at the final null.
	/// </summary>
	public GameObject CheckGoalVisible(GameObject goal, float viewDistance, float angleView)
	{		
		// Initialize
		Vector3 origin = new Vector3(m_character.transform.position.x, m_character.transform.position.y, m_character.transform.position.z);
		Vector3 goalPosition = new Vector3(goal.transform.position.x, goal.transform.position.y, goal.transform.position.z);
		
		if(Global.IsInsideCone(this, goalPosition, viewDistance, angleView))
		{
			// Cast a ray from enemy to goal
			Ray ray = new Ray();
			ray.origin = origin;
			Vector3 target = new Vector3(goalPosition.x - origin.x, goalPosition.y - origin.y, goalPosition.z - origin.z);
			target.Normalize();
			ray.direction = target;
			
			Debug.DrawRay(ray.origin, ray.direction * 100, Color.green);
			
			RaycastHit hit;
			hit = new RaycastHit();
			
			// There is an object or character
			if(Physics.Raycast(ray, out hit, float.PositiveInfinity))
			{
				// Collision with goal
				if(hit.collider.gameObject == goal)
				{
					return hit.collider.gameObject;
				}
			}
			else
			{
				return null;
			}
		}
		return null;
	}
	#endregion
	
	// UpdateGravity
	protected bool UpdateGravity()
	{
		// Returns true only when grounded; without a character it returns false and leaves
		// m_gravity unchanged.
		if(Character!=null)
		{
			if(!Global.IsGroundedCharacterController(Character))
			{
				// Each airborne frame adds gravity times the frame time, so at 0.02 s with -9.81
				// on Y the fall speed grows by about 0.196 per frame.
				m_gravity += Physics.gravity * Time.deltaTime;
				return false;
			}
			else
			{
				m_gravity = Vector3.zero;
				return true;
			}
		}
		return false;
	}
	
	#region EXPLODE
	public void ApplyExplosion(Vector3 _explosion, float _range, int _intesity)
	{
		// Requires a Rigidbody on the character; intensity is the force passed to
		// AddExplosionForce.
		m_character.GetComponent<Rigidbody>().AddExplosionForce(_intesity, _explosion, _range);
	}
	#endregion
	
	#region LIFE
	// FactorLife
	public float FactorLife()
	{
		// Life as a share of starting life, for example 150 of 300 gives 0.5.
		return m_life/(float)m_initialLife;
	}
	
	public void DrawLifeBar()
	{
		if(m_hearts == null)
		{
			// Integer division: 250 initial life gives 2 hearts, and under 100 gives none.
			m_hearts = new GameObject[m_initialLife/100];
			m_halfHearts = new GameObject[m_initialLife/100];
			for (int i = 0; i < m_hearts.Length; i++) {
				m_hearts[i] = (GameObject)Instantiate(WorldEngine.Instance.mainHeart, Vector3.zero, Quaternion.identity);
				m_halfHearts[i] = (GameObject)Instantiate(WorldEngine.Instance.mainHeartHalf, Vector3.zero, Quaternion.identity);
				Global.SetScale(m_hearts[i], 0.05f, 0.05f, 0.05f);
				Global.SetScale(m_halfHearts[i], 0.05f, 0.05f, 0.05f);
			}
		}

		// The icons sit above the character, raised by its Y scale.
		Vector3 positionCenter = new Vector3(Character.transform.position.x, Character.transform.position.y + Character.transform.localScale.y, Character.transform.position.z);
		
		//obtener la normal
		float a = (m_yaw + 90) * Mathf.Deg2Rad;
		// The normal is taken 90 degrees from Yaw, so the row of icons lies across the facing
		// direction.
		Vector2 normal = Global.AngleToNormal(a);
		
		//trasladar la barra de vida segun la normal y el offset
		int integer = m_life/100;
		float remainder = m_life%100;
		float offset = 0.5f;
		// Slots are centred: with 3 hearts the first sits at -1 and later ones at 0 and 1, spaced
		// 0.5 apart.
		int side = -m_hearts.Length/2;
		for (int i = 0; i < m_hearts.Length; i++) {
			if(i<integer)
			{
				// Full hearts take the first m_life/100 slots; with life 250 and 3 hearts, slots
				// -1 and 0 get hearts and slot 1 gets a half heart.
				Vector3 newPosition = new Vector3(positionCenter.x - normal.y * (side*offset), positionCenter.y, positionCenter.z - normal.x * (side*offset));
				m_hearts[i].transform.position = newPosition;
				Global.RotateEuler(m_hearts[i].transform, -90, -m_yaw + 90 + 180, 0);
				side++;
				
				m_halfHearts[i].SetActive(false);
			}
			else
			{
				m_hearts[i].SetActive(false);
				// Any remainder, even 1 point, shows a half heart in the slot after the full
				// hearts.
				if(remainder>0)
				{
					m_halfHearts[i].SetActive(true);
					Vector3 newPosition = new Vector3(positionCenter.x - normal.y * (side*offset), positionCenter.y, positionCenter.z - normal.x * (side*offset));
					m_halfHearts[i].transform.position = newPosition;
					Global.RotateEuler(m_halfHearts[i].transform, -90, -m_yaw + 90 + 180, 0);
				}
			}
		}
	}
	
	// DrawText
	public void DrawText(string _text)
	{
		if(m_text == null)
		{
			m_text = (GameObject)Instantiate(WorldEngine.Instance.textWorld, Vector3.zero, Quaternion.identity);
		}

		float offset = 0.5f;
		// The text is shown with "s" appended, so "5" displays as "5s".
		m_text.GetComponent<TextMesh>().text = _text + "s";
		offset = 0.5f;
		// Placed one unit higher than the life bar and shifted 0.5 along the same normal.
		Vector3 positionCenter = new Vector3(Character.transform.position.x, Character.transform.position.y + Character.transform.localScale.y + 1, Character.transform.position.z);
	
		//obtener la normal
		float a = (m_yaw + 90) * Mathf.Deg2Rad;
		Vector2 normal = Global.AngleToNormal(a);
		
		Vector3 newPosition = new Vector3(positionCenter.x - normal.y * offset, positionCenter.y, positionCenter.z - normal.x * offset);
		m_text.transform.position = newPosition;
		// Turned to face the same way as the heart icons, but without their -90 tilt on X.
		Global.RotateEuler(m_text.transform, 0, -m_yaw + 90 + 180, 0);
	}
	
	/// <summary>
	/// Removing the text lets the next DrawText call create a fresh object.
	/// </summary>
	public virtual void DestroyText()
	{
		if(m_text!=null)
		{
			GameObject.DestroyObject(m_text);
		}
		m_text = null;
	}
	
	#endregion
	
	#region SHADOW
	public void UpdateShadow()
	{
		if(m_character!=null)
		{
			if(m_shadow==null)
			{
				// Created on first call and kept until Destroy; later calls only move it.
				m_shadow = (GameObject)Instantiate(WorldEngine.Instance.mainShadow, new Vector3(0,0,0), new Quaternion(0,0,0,0));
				Global.SetScale(m_shadow, 0.3f, 1, 0.3f);
			}
			
			// The shadow follows the character in X and Z but stays 0.05 above the floor, so it
			// does not sink into it.
			Vector3 newPosition = new Vector3(m_character.transform.position.x, WorldEngine.Instance.MyGameBoard.Floor.transform.position.y+0.05f, m_character.transform.position.z);

			Global.SetPosition(m_shadow.transform, newPosition);
		}
	}
	#endregion
	
	// Logic
	public override void Logic()
	{
		// Update StateManager
		base.Logic();
	}
}
