/*
 * Shows the losing screen: a title image, EXIT and RETRY buttons along the bottom and, in survival
 * mode only, a panel for submitting the score. Submission is a small state machine held in
 * m_stateButton and separate from the StateManager state. In SCORE_SHOW the player can type a
 * name. The SUBMIT press starts a WWW request and a coroutine, then moves to SCORE_SUBMITTING.
 * When the coroutine finishes it sets SCORE_SUBMITTED, and the same button becomes RANKING, which
 * opens the score list.
 */
using UnityEngine;
using System.Collections;

public class cScreenLose : StateManager
{
    // State machine
    public const int STATE_NULL = -1;
	/// <summary>
	/// These are values of m_stateButton. The field starts at the int default of 0, which is
	/// SCORE_SHOW.
	/// </summary>
	public const int SCORE_SHOW = 0;
	public const int SCORE_SUBMITTING = 1;
	public const int SCORE_SUBMITTED = 2;	

    // Rest
    public GUISkin  m_background;
	public Texture2D  m_backgroundTitle;
    public Texture2D  m_title;

	private bool m_namePlayerInited;
	/// <summary>
	/// This placeholder fills the name field, and it is sent as the name if the player never edits
	/// it.
	/// </summary>
	private string m_namePlayer = "Your name...";
	private int m_stateButton;
	/// <summary>
	/// The request is kept in a field so the coroutine can yield on it and read its error after the
	/// button handler has returned.
	/// </summary>
	private WWW submitHighscoreURL;

	// Use this for initialization
	public cScreenLose() 
	{
		this.ChangeState(STATE_NULL);
	}
	
	void Start () 
	{
	}

    void Destroy()
    {
    }

	/// <summary>
	/// Lays out three rows of heightSlot from _yIni: the score line, the name field, and the submit
	/// button 5 pixels lower.
	/// </summary>
	void SubmitScoreUI(int _yIni, int heightSlot)
	{
		int yPos = _yIni;
			
		FontsBitmaps.TexturedGUILabel(new Rect(0, yPos, Screen.width,WorldEngine.Instance.HeightText), "YOUR SCORE " + Global.Money, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
		yPos += heightSlot;
		int widthNamePlayer = Screen.width / 2;
		// The name field exists only in SCORE_SHOW, so the name is frozen once submission starts.
		// Input is capped at 10 characters.
		if(m_stateButton == SCORE_SHOW)
			m_namePlayer = GUI.TextField(new Rect( (Screen.width - widthNamePlayer)/2, yPos, widthNamePlayer, heightSlot), m_namePlayer, 10);
			
		yPos += heightSlot + 5;
		int widthButton = Screen.width / 2;
		Rect rLeft = new Rect( (Screen.width - widthButton) / 2, yPos, widthButton, heightSlot);
		
		if(GUI.Button(rLeft, string.Empty))
		{
			// SCORE_SUBMITTING has no case, so presses while the request is pending do nothing.
			switch(m_stateButton)
			{
				case SCORE_SHOW:
					m_stateButton = SCORE_SUBMITTING;
					string urlS = "http://www.highscores.example/ZombieBowling_Insert.php?";
					// Only the name is URL-escaped. Money, strikes and level are appended as they
					// format.
					urlS += "name="+WWW.EscapeURL(m_namePlayer)+"&";					
					urlS += "money=" + Global.Money + "&";					
					urlS += "strikes=" + Global.Strikes + "&";					
					urlS += "level=" + Global.Level;
					Debug.Log(urlS);
					submitHighscoreURL = new WWW(urlS);
					// The coroutine runs across frames. Until it changes m_stateButton, OnGUI
					// keeps labelling the button SENDING.
					StartCoroutine(WaitPostScore());
				break;
				case SCORE_SUBMITTED:
					WorldEngine.Instance.ExitToMenuAndShowScores();
				break;
			}
			
		}
		
		switch(m_stateButton)
		{
			case SCORE_SHOW:
				FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (heightSlot - WorldEngine.Instance.HeightText) / 2, widthButton, heightSlot), "SUBMIT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			break;
			case SCORE_SUBMITTING:
				FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (heightSlot - WorldEngine.Instance.HeightText) / 2, widthButton, heightSlot), "SENDING", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			break;
			default:
				FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (heightSlot - WorldEngine.Instance.HeightText) / 2, widthButton, heightSlot), "RANKING", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			break;
		}
	}
	

    public IEnumerator WaitPostScore()
    {
        // Wait for download to complete
        yield return submitHighscoreURL;

        // Both branches set SCORE_SUBMITTED, so RANKING appears whether the upload failed or
        // succeeded. Only the log line differs.
        if (submitHighscoreURL.error != null)
        {
			m_stateButton = SCORE_SUBMITTED;
            Debug.Log("Error uploading: " + submitHighscoreURL.error);
        }
        else
        {
            Debug.Log("Finished uploading data");
			m_stateButton = SCORE_SUBMITTED;
        }
    }
	
    void DrawTitlePage(string _text)
    {
        int width = 4 * Screen.width / 5;
        int height = Screen.height / 10;

        int yIni = Global.AdvertisingSpace;

        Rect r = new Rect((Screen.width - width) / 2, yIni + height / 3, width, height);
        GUI.DrawTexture(r, m_backgroundTitle);

        FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + (height - WorldEngine.Instance.HeightTextSmall) / 2, width, height), _text, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
    }

    void OnGUI()
    {
        GUI.skin = m_background;

        // The title image is a tenth of the screen tall, with its top at a twentieth of the
        // height.
        Global.DrawScaled(new Rect(0, Screen.height / 20, Screen.width, Screen.height / 10), m_title);

        int widthButton = 5*Screen.width / 16;
        int heightButton = Screen.height / 10;

        Rect rLeft = new Rect(5, Screen.height-heightButton-5, widthButton, heightButton);
		if(GUI.Button(rLeft, string.Empty))
		 {
			WorldEngine.Instance.ExitToMenu();
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (rLeft.height - WorldEngine.Instance.HeightTextSmall)/2, rLeft.width, rLeft.height), "EXIT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);

	        Rect rRight = new Rect(Screen.width - widthButton - 5, Screen.height - heightButton - 5, widthButton, heightButton);
        if(GUI.Button(rRight, string.Empty))
		 {
			WorldEngine.Instance.Retry();
		}
        FontsBitmaps.TexturedGUILabel(new Rect(rRight.x, rRight.y + (rRight.height - WorldEngine.Instance.HeightTextSmall)/2, rRight.width, rRight.height), "RETRY", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);

		if( Global.GameMode == Global.GAME_MODE_SURVIVAL )
		{
			// Show submit
			int space = Screen.height - Global.AdvertisingSpace - heightButton;
			int heightSlot = Screen.height / 10;
			// The three-row panel is centred between the advertising band and the bottom buttons.
			// For example, with height 800, an advertising band of 100 and 80-pixel buttons: space
			// is 620, heightSlot is 80, and the panel starts at 100 + (620 - 240) / 2 = 290.
			SubmitScoreUI(Global.AdvertisingSpace + (space - 3 * heightSlot) / 2, heightSlot);
		}
		
    }
}
