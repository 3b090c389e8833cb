/*
 * Intro banner shown before play starts. A black band grows over one second, then shows the level
 * number and city in three-strikes mode or a survival caption otherwise. It waits for a tap
 * anywhere or on PLAY, both of which play the selection sound and start the closing animation.
 * After the band shrinks for one second, the engine starts the dialog and this object destroys
 * itself.
 */
using UnityEngine;

public class cScreenPresentation : StateManager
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
    public GUISkin  m_skinEmpty;
	public GUISkin  m_skinButton;
    public Texture2D  m_black;
    private int     m_heightTitle;
    private int     m_yIni;
	
	// Use this for initialization
	public cScreenPresentation() 
	{
		this.ChangeState(STATE_LOAD);
	}
	
	public void Start () 
	{
        m_heightTitle = Screen.height / 6;
        // The band is a sixth of the height, and the top offset centres 2.5 band heights so the
        // PLAY button fits below it. For example, height 1200 gives a 200 band at y 350, with PLAY
        // at 555.
        m_yIni = (int)((Screen.height - 2.5f*m_heightTitle) / 2);
	}

    void Destroy()
    {      
        DestroyObject(this.gameObject.gameObject);
    }

    void OnGUI()
    {
		GUI.skin = m_skinEmpty;
		
		switch (m_state)
		{
		    case STATE_LOAD:
		        {
		            m_timeAcum += Time.deltaTime;

		            // The band grows from its centre line in proportion to elapsed seconds,
		            // reaching full height at 1 s.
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
						// With the empty skin this is an invisible full-screen button, so a tap
						// anywhere has the same effect as PLAY.
						if(GUI.Button(new Rect(0,0,Screen.width, Screen.height), string.Empty))
						{
							WorldEngine.Instance.PlaySoundFxSelection();
							ChangeState(STATE_DISSAPEAR);
						}
								
						Rect r = new Rect(0, m_yIni, Screen.width, m_heightTitle);
						if(Global.GameMode == Global.GAME_MODE_3_STRIKES)
						{
							// The level is shown 1-based. The first line ends at the band's middle
							// and the second starts 5 pixels below it.
							FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + r.height / 2 - WorldEngine.Instance.HeightText, r.width, r.height), "Level-" + (Global.Level+1), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
							FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + r.height / 2 + 5, r.width, r.height), Global.City, WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
						}
						else
						{
							FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + r.height / 2 - WorldEngine.Instance.HeightText, r.width, r.height), "SURVIVAL", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
							FontsBitmaps.TexturedGUILabel(new Rect(r.x, r.y + r.height / 2 + 5, r.width, r.height), "SOMEWHERE...", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
						}
						
			
				// The skin is switched here so PLAY gets a visible button style, while the
				// full-screen button above stays invisible.
				GUI.skin = m_skinButton;
				// PLAY is half the screen wide and a tenth as tall, centred just below the band.
				int widthButtonPlay = (int)(1.5f * Screen.width / 3f);
				int heightButtonPlay = Screen.height / 10;
				Rect rButtonPlay = new Rect( (Screen.width - widthButtonPlay) / 2, m_yIni + r.height + 5, widthButtonPlay, heightButtonPlay);
				if(GUI.Button(rButtonPlay, string.Empty))
				{								
					WorldEngine.Instance.PlaySoundFxSelection();							
					ChangeState(STATE_DISSAPEAR);
				}
						FontsBitmaps.TexturedGUILabel(new Rect(rButtonPlay.x, rButtonPlay.y + (rButtonPlay.height - WorldEngine.Instance.HeightTextSmall) / 2, rButtonPlay.width, rButtonPlay.height), "PLAY", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
			
			     }
			     break;				
			case STATE_DISSAPEAR:
		        {
		            m_timeAcum += Time.deltaTime;

		            // This shrinks from full height to zero over one second, the reverse of the
		            // opening.
		            float heightInc = m_heightTitle - m_heightTitle * m_timeAcum;
		            GUI.DrawTexture(new Rect(0, m_yIni + m_heightTitle / 2 - heightInc / 2, Screen.width, heightInc), m_black);
		            if (m_timeAcum > 1.0f)
		            {
		                // Clearing the state first means any OnGUI pass before destruction takes
		                // effect draws nothing.
		                ChangeState(STATE_NULL);
						WorldEngine.Instance.StartDialog();
		                Destroy();
		            }
		        }
		        break;    
		}
    }
}
