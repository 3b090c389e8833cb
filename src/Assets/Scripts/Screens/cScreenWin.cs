/*
 * The win screen: each GUI pass draws the title and two empty buttons in the bottom corners with
 * bitmap-font labels laid over them; EXIT calls WorldEngine.ExitToMenuAfterWin and NEXT calls
 * CheckGameEnd.
 */
using UnityEngine;

public class cScreenWin : StateManager
{
	// State machine
	public const int STATE_NULL = -1;

	// Rest
	public GUISkin  m_background;
	public Texture2D  m_title;

	// Use this for initialization
	public cScreenWin() 
	{
		this.ChangeState(STATE_NULL);
	}
	
	void ExitToMenu()
	{
		// While WorldEngine has a dialog open, the tap is ignored.
		if(WorldEngine.Instance.DialogEngine != null)return;
		WorldEngine.Instance.ExitToMenuAfterWin();
	}

	void NextScreen()
	{
		if(WorldEngine.Instance.DialogEngine != null)return;
		WorldEngine.Instance.CheckGameEnd();
	}

	void OnGUI()
	{
		GUI.skin = m_background;

		Global.DrawScaled(new Rect(0, Screen.height / 20, Screen.width, Screen.height / 10), m_title);

		// Integer sizes: 5/16 of the width by a tenth of the height, 5 px from the edges, so on
		// 480 x 800 the buttons are 150 x 80 at (5,715) and (325,715).
		int widthButton = 5*Screen.width / 16;
		int heightButton = Screen.height / 10;

		Rect rLeft = new Rect(5, Screen.height-heightButton-5, widthButton, heightButton);
		if(GUI.Button(rLeft, string.Empty))
		{
			ExitToMenu();
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (rLeft.height - WorldEngine.Instance.HeightTextSmall)/2, rLeft.width, rLeft.height), "EXIT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);

		Rect rRight = new Rect(Screen.width - widthButton - 5, Screen.height - heightButton - 5, widthButton, heightButton);
		if(GUI.Button(rRight, string.Empty))
		{
			NextScreen();
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rRight.x, rRight.y + (rRight.height - WorldEngine.Instance.HeightTextSmall)/2, rRight.width, rRight.height), "NEXT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
	}
}
