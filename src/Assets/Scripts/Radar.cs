/*
 * Draws one survivor as a sprite on a radar. Init binds the survivor and starts a centred
 * animation sized to a fortieth of the screen width. Render places that sprite inside a given
 * rectangle at the survivor's ground position relative to the player, turned with the player's
 * heading.
 */
using UnityEngine;

public class RadarSurvivor : FrameSprite
{
	private Survivor m_survivor;
	
	public RadarSurvivor(){}

	public Survivor Survivor
	{
		get{return m_survivor;}
	}

	public void Init(Survivor _survivor)
	{
		m_survivor = _survivor;
		InitAnimation();
		ChangeAnimation(0, true, ALIGN_CENTER, Screen.width /40, Screen.width /40);
	}

	public void Render(int _xIni, int _yIni, int _width, int _height)
	{
		float midleWidth = _width / 2;
		float midleHeight = _height / 2;
		
		Vector3 positionPlayer = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position;
		Vector3 positionFriend = m_survivor.Character.transform.position;
		
		// 50 world units on the x/z ground plane reach from the rectangle's centre to its edge;
		// with _width 200, a survivor 25 units further along x gives relativeX = 25 / 50 * 100 =
		// 50.
		float relativeX = (positionFriend.x - positionPlayer.x) / 50.0f * midleWidth;
		float relativeY = (positionFriend.z - positionPlayer.z) / 50.0f * midleHeight;
		
		// Rotates the offset by the player's angle plus 90 degrees. The rotated newY is then used
		// as the screen x and newX as the screen y.
		float rotationAngle = (WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle +90) * Mathf.Deg2Rad;;
		float newY = relativeY * Mathf.Cos(rotationAngle) + relativeX *Mathf.Sin(rotationAngle);
		float newX = relativeX * Mathf.Cos(rotationAngle) - relativeY *Mathf.Sin(rotationAngle);

		Render(_xIni + midleWidth + newY, _yIni + midleHeight + newX);

		// A LeftTime of -1 means no countdown label is drawn next to the marker.
		if(m_survivor.LeftTime != -1)
		{
			FontsBitmaps.TexturedGUILabel(new Rect(_xIni + midleWidth + newY, _yIni + midleHeight + newX, 20, 20), m_survivor.LeftTime.ToString(), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
		}
	}
}
