/*
 * Draws a game-over page on every GUI pass. The page has a scaled full-screen background, a titled
 * banner below the advertising band, and one NEXT button in the bottom-right corner that returns
 * to the menu.
 */
using UnityEngine;

public class cScreenGameEnd : StateManager
{
    // State machine
    public const int STATE_NULL = -1;

    // Rest
    public GUISkin  m_skin;
    public Texture2D m_background;
	public Texture2D  m_backgroundTitle;

	// Use this for initialization
	public cScreenGameEnd() 
	{
		this.ChangeState(STATE_NULL);
	}
	
	void Start () 
	{
	}

    void Destroy()
    {
    }

    void DrawTitlePage(string _text)
    {
        // The banner is four fifths of the screen wide and a tenth as tall, centred horizontally
        // and placed a third of its height below the advertising band. For example, on a 1000x800
        // screen it is 800x80 at x 100.
        int width = 4 * Screen.width / 5;
        int height = Screen.height / 10;

        int yIni = Global.AdvertisingSpace;

        Rect r = new Rect( (Screen.width - width) / 2, yIni + height / 3, width, height);
        GUI.DrawTexture(r, m_backgroundTitle);

        FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + (height - WorldEngine.Instance.HeightTextSmall) / 2, width, height), _text, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
    }

    void OnGUI()
    {
        GUI.skin = m_skin;

        Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), m_background);

		// Title
		DrawTitlePage("GAME OVER");

        int widthButton = Screen.width / 3;
        int heightButton = Screen.height / 10;

        Rect rRight = new Rect(Screen.width - widthButton - 5, Screen.height - heightButton - 5, widthButton, heightButton);
        // The button has an empty caption because the bitmap-font label drawn just after it paints
        // the text on top.
        if(GUI.Button(rRight, string.Empty))
        {
            WorldEngine.Instance.ExitToMenu();
            // This records a request for the credits state of the menu through the shared Global
            // value.
            Global.AskToGoToMenuState = MenusScript.STATE_MAIN_CREDITS;
        }
        FontsBitmaps.TexturedGUILabel(new Rect(rRight.x, rRight.y + (rRight.height - WorldEngine.Instance.HeightTextSmall) / 2, rRight.width, rRight.height), "NEXT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
    }
}
