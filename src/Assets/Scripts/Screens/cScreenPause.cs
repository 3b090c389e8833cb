/*
 * Pause overlay drawn as a black band over a full-screen shadow. STATE_LOAD grows the band from
 * its centre line over one second, and STATE_IDLE shows RESUME, RETRY and EXIT. STATE_DISSAPEAR
 * shrinks the band over one second, then issues the chosen action to the engine and destroys its
 * own game object. The pressed choice is held in m_action until the closing animation ends. Both
 * animations scale with m_timeAcum, so they need it to start near zero on entering each animated
 * state.
 */
using UnityEngine;

public class cScreenPause : StateManager
{
    // Widths
    public const int WIDTH_BUTTON = 300;
    public const int HEIGHT_BUTTON = 100;

    // State machine
    public const int STATE_LOAD = 0;
    public const int STATE_IDLE = 1;
    public const int STATE_DISSAPEAR = 2;
    public const int STATE_NULL = -1;
    
    // Rest
    public GUISkin  m_background;
    public Texture2D  m_black;
    public Texture2D  m_shadow;
    private int     m_heightTitle;
    private int     m_yIni;

    /// <summary>
    /// 0 means resume, 1 retry and 2 exit. It is read only when the closing animation finishes.
    /// </summary>
    private int m_action;

	// Use this for initialization
	public cScreenPause() 
	{
		this.ChangeState(STATE_LOAD);
	}
	
	void Start () 
	{
        // The band is two thirds of the screen height, centred vertically; for example, height 900
        // gives a 600 band with its top at 150. It is computed once in Start, so a later
        // resolution change is not reflected.
        m_heightTitle = 2 * Screen.height / 3;
        m_yIni = (Screen.height - m_heightTitle) / 2;
	}

    void Destroy()
    {        
        // This is a plain method called from OnGUI, and it removes the whole object this component
        // is on.
        DestroyObject(this.gameObject.gameObject);
    }

    void OnGUI()
    {
		GUI.skin = m_background;
		
		// The shadow covers the whole screen in every state, beneath the band.
		GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), m_shadow);
		switch (m_state)
		{
		    case STATE_LOAD:
		        {
		            m_timeAcum += Time.deltaTime;

		            // The height grows linearly with elapsed seconds and stays centred on the
		            // band's middle. With a 600 band at 0.5 s it is 300 tall, starting at y 300.
		            float heightInc = m_heightTitle * m_timeAcum;
					GUI.DrawTexture(new Rect(0, m_yIni + m_heightTitle / 2 - heightInc / 2, Screen.width, heightInc), m_black);
		            if (m_timeAcum > 1.0f)
		            {
		                ChangeState(STATE_IDLE);
		            }
		        }
		        break;
			case STATE_IDLE:	
			        {								
						GUI.DrawTexture(new Rect(0, m_yIni, Screen.width, m_heightTitle), m_black);								
						int widthScores = 7 * Screen.width / 10;
						int heightScores = Screen.height / 8;
						int xIni = (Screen.width - widthScores) / 2;
						// Three buttons, each an eighth of the screen tall with 5-pixel gaps, are
						// centred in the band. For height 800: band 533, top 133, buttons 100,
						// first y = 133 + (533 - 315) / 2 = 242.
						int yPos = m_yIni + (m_heightTitle - 3 * (heightScores + 5)) / 2;			
						if(GUI.Button(new Rect(xIni, yPos, widthScores, heightScores), string.Empty))
						{
							m_action = 0;
							ChangeState(STATE_DISSAPEAR);
						}
						FontsBitmaps.TexturedGUILabel(new Rect(xIni, yPos + (heightScores - WorldEngine.Instance.HeightText) / 2, widthScores, heightScores), "RESUME", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
						yPos += heightScores + 5;
						
						if(GUI.Button(new Rect(xIni, yPos, widthScores, heightScores), string.Empty))
						{
							m_action = 1;
							ChangeState(STATE_DISSAPEAR);
						}
						FontsBitmaps.TexturedGUILabel(new Rect(xIni, yPos + (heightScores - WorldEngine.Instance.HeightText) / 2, widthScores, heightScores), "RETRY", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
						yPos += heightScores + 5;

						if(GUI.Button(new Rect(xIni, yPos, widthScores, heightScores), string.Empty))
						{
							m_action = 2;
							ChangeState(STATE_DISSAPEAR);
						}
						FontsBitmaps.TexturedGUILabel(new Rect(xIni, yPos + (heightScores - WorldEngine.Instance.HeightText) / 2, widthScores, heightScores), "EXIT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
						yPos += heightScores + 5;
				
			     }
			     break;				
			case STATE_DISSAPEAR:
		        {
		            m_timeAcum += Time.deltaTime;

		            // This mirrors the opening animation: the full height at 0 s shrinks to zero
		            // at 1 s.
		            float heightInc = m_heightTitle - m_heightTitle * m_timeAcum;
		            GUI.DrawTexture(new Rect(0, m_yIni + m_heightTitle / 2 - heightInc / 2, Screen.width, heightInc), m_black);
		            if (m_timeAcum > 1.0f)
		            {
		                // Clearing the state first means any further OnGUI pass before destruction
		                // matches no case and draws nothing.
		                ChangeState(STATE_NULL);
						// Only case 0 resumes play. Retry and exit are handed to the engine, and
						// the overlay is destroyed after the switch in every case.
						switch(m_action)
						{
							case 0:
								WorldEngine.Instance.ResumeGame();	
								Destroy();
							break;
							case 1:
								WorldEngine.Instance.Retry();
							break;
							case 2:
								WorldEngine.Instance.ExitToMenu();
							break;
						}
		                Destroy();
		            }
		        }
		        break;    
		}
    }
}
