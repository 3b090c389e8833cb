using UnityEngine;

/// <summary>
/// Radar blip placed by an enemy's position relative to the player.
/// </summary>
public class RadarEnemy : FrameSprite
{
	private Enemy m_enemy;
	
	/*GETTERS - SETTERS*/
	public Enemy Enemy
	{
		get
		{
			return m_enemy;
		}
	}
	
	/*PUBLIC - METHODS*/
	public void Init(Enemy _enemy)
	{
		m_enemy = _enemy;
		InitAnimation();
		ChangeAnimation(0, true, ALIGN_CENTER, Screen.width/40, Screen.width/40);	
	}
	public void Render(int _xIni, int _yIni, int _width, int _height)
	{	
		// Integer division happens before widening to float, so a width of 101 gives 50.
		float width = _width/2;
		float height = _height/2;
		
		Vector3 positionPlayer = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position;
		Vector3 positionEnemy = m_enemy.Character.transform.position;
		
		/*Calculate x and z from the relative position of the Enemy to the Player*/
		float z = (positionEnemy.x - positionPlayer.x)/50 * width;
		float x = (positionEnemy.z - positionPlayer.z)/50 * height;
		
		/*Change 2D coordinates to cartesian coordinates using the inclination of the player looking at*/
		float angle = (WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle + 90) * Mathf.Deg2Rad;
		
		float xRelative = (x*Mathf.Cos(angle)) + (z*Mathf.Sin(angle));
		float zRelative = (z*Mathf.Cos(angle)) - (x*Mathf.Sin(angle));
		
		Render(_xIni + width + xRelative, _yIni + height + zRelative);
	}
}
/// <summary>
/// Radar blip for a mine, using the same mapping as RadarEnemy.
/// </summary>
public class RadarMine : FrameSprite
{
	private Mine m_mine;
	
	/*GETTERS - SETTERS*/
	public Mine Mine
	{
		get
		{
			return m_mine;
		}
	}
	
	/*PUBLIC - METHODS*/
	public void Init(Mine _mine)
	{
		m_mine = _mine;
		InitAnimation();
		ChangeAnimation(0, true, ALIGN_CENTER, Screen.width/40, Screen.width/40);	
	}
	public void Render(int _xIni, int _yIni, int _width, int _height)
	{	
		float width = _width/2;
		float height = _height/2;
		
		Vector3 positionPlayer = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position;
		Vector3 positionMine = m_mine.Character.transform.position;
		
		/*Calculate x and z from the relative position of the Mine to the Player*/
		float z = (positionMine.x - positionPlayer.x)/50 * width;
		float x = (positionMine.z - positionPlayer.z)/50 * height;
		
		/*Change 2D coordinates to cartesian coordinates using the inclination of the player looking at*/
		float angle = (WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle + 90) * Mathf.Deg2Rad;
		
		float xRelative = (x*Mathf.Cos(angle)) + (z*Mathf.Sin(angle));
		float zRelative = (z*Mathf.Cos(angle)) - (x*Mathf.Sin(angle));
		
		Render(_xIni + width + xRelative, _yIni + height + zRelative);
	}
}
