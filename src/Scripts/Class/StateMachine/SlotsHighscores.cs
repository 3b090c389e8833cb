/*
 * Parses semicolon-separated high score records into Score objects and draws them as a scrollable
 * IMGUI list of slots. The scroll offset lives in m_viewArea.y: finger drags that start inside the
 * list area move it, and up and down arrow buttons drawn around the list step it by one slot
 * height. DrawSlots recomputes m_itemsHeight from the slot count on every draw, and both the drag
 * clamping and the arrows depend on it, so before the first draw a drag always pins the offset to
 * 0. The finger handlers read the press and release positions from MenusScript.Instance.
 */
using UnityEngine ;
using System.Collections.Generic ;

public class Score
{
	public string Name ;
	public int Money ;
	public int Strikes ;
	public int Level ;
	public string Date;
	public string Country;


	// CONSTRUCTORES
	public Score (string _package)
	{
		// Needs at least six fields in the order name, money, strikes, level, date, country, e.g.
		// "A;500;3;2;d;c"; fewer fields throw IndexOutOfRangeException and non-numeric counts make
		// int.Parse throw FormatException.
		string[] variables = _package.Split(';') ;
		this.Name = variables[0] ;
		this.Money = int.Parse(variables[1]) ;
		this.Strikes = int.Parse(variables[2]) ;
		this.Level = int.Parse(variables[3]) ;
		this.Date = variables[4] ;
		this.Country = variables[5] ;
		
		Debug.Log ("Score::Constructor::Name("+this.Name+"), Money("+this.Money+"), Strikes("+this.Strikes+"), Level("+this.Level+"), Country("+this.Country+")") ;
	}
}

public class SlotsHighscores : StateManager
{
	Rect m_slotsArea = new Rect () ;
	Rect m_viewArea = new Rect () ;
	int m_fixedYArea = 0 ;
	bool m_stateScrollSlots = false ;
	Vector2 m_scrollPosition = Vector2.zero ;

	int m_selectedSlot = -1 ;
	int m_xIni = 0 ;
	int m_yIni = 0 ;
	int m_widthSlot = 0 ;
	int m_heightSlot = 0 ;
	int m_totalHeight = 0 ;
	int m_itemsHeight = 0 ;
	int m_heightArrow = 0 ;

	List<Score> m_slots = null ;



	// CONSTRUCTOR
	public SlotsHighscores (int _xIni, int _yIni, int _widthSlot, int _heightSlot, int _totalHeight, List<Score> _slots) : base ()
	{
		m_xIni = _xIni ;
		m_yIni = _yIni ;
		m_widthSlot = _widthSlot ;
		m_heightSlot = _heightSlot ;
		m_totalHeight = _totalHeight ;
		// Arrow buttons are a fifteenth of the visible height, e.g. 300 gives 20 px, and sit just
		// above and below the list.
		m_heightArrow = _totalHeight/15 ;
		m_selectedSlot = 0 ;

		m_slots = _slots ;

		m_slotsArea = new Rect (m_xIni, m_yIni, m_widthSlot, m_totalHeight) ;
		m_viewArea = new Rect (0, 0, m_widthSlot, m_totalHeight) ;
	}


	//
	// PROPERTIES
	//
	public int SelectedSlot
	{
		get { return m_selectedSlot ; }
	}


	//
	// DESTRUCTOR
	//
	void Destroy ()
	{}


	public void OnFingerDown (Vector2 position)
	{
		if (m_slotsArea.Contains (position))
		{
			m_stateScrollSlots = true ;
			// Remembers the offset at press time so each move is applied relative to it instead of
			// accumulating.
			m_fixedYArea = (int)m_viewArea.y ;
		}
	}


	public void OnFingerMove (Vector2 position)
	{
		if (m_stateScrollSlots)
		{
			if (m_slotsArea.Contains (position) == false)
			{
				// Leaving the area ends the drag, but the offset from this last move is still
				// applied.
				m_stateScrollSlots = false ;
			}

			// E.g. fixed offset 40, screen height 800, press y 500, current y 280 gives 40 + (800
			// - 500 - 280) = 60.
			m_viewArea.y = m_fixedYArea + (Screen.height - MenusScript.Instance.FingerDownPosition.y - position.y) ;

			if (m_viewArea.y < 0)
			{
				m_viewArea.y = 0 ;
			}
			// If all slots fit in the visible height there is nothing to scroll, so the offset
			// stays 0; otherwise it is capped so the last slot ends at the bottom edge.
			if (m_itemsHeight < m_totalHeight)
			{
				m_viewArea.y  = 0 ;
			}
			else if (m_viewArea.y > (m_itemsHeight)-m_totalHeight)
			{
				m_viewArea.y = (m_itemsHeight)-m_totalHeight ;
			}
		}
	}


	public void OnFingerUp (Vector2 position)
	{
		if (m_stateScrollSlots)
		{
			m_stateScrollSlots = false ;

			// Counts the gesture as a tap only when vertical travel between press and release is
			// under half a slot height.
			if (Mathf.Abs (MenusScript.Instance.FingerDownPosition.y-MenusScript.Instance.FingerUpPosition.y) < m_heightSlot/2)
			{
				int inside_slots_x = (int)(position.x - m_xIni) ;
				int inside_slots_y = (int)(position.y - m_yIni) ;

				// Adding the scroll offset turns the y into list coordinates; dividing by slot
				// height gives the row, e.g. y 130 with 50 px slots is row 2.
				inside_slots_y += (int)m_viewArea.y ;

				int index = inside_slots_y/m_heightSlot ;
			}
		}
	}



	public void DrawSlots ()
	{
		// Dibujando el fondo
		GUI.DrawTexture (new Rect (m_slotsArea.x, m_slotsArea.y-5, m_slotsArea.width, m_slotsArea.height+10), MenusScript.Instance.m_highscoreBackground) ;

		int i = 0 ;
		int y = 0 ;
		Rect slotRect ;
		
		// Dibujando Textos
		GUI.BeginScrollView (m_slotsArea, m_scrollPosition, m_viewArea) ;
		{
			// Read by OnFingerMove and the arrow checks below to clamp the offset.
			m_itemsHeight = m_slots.Count*m_heightSlot ;
			for (i=0; i<m_slots.Count; i++)
			{
				// Slots are stacked every m_heightSlot pixels, inset 5 px on each side, leaving a
				// 5 px gap below each.
				slotRect = new Rect (5, y, m_widthSlot-10, m_heightSlot-5) ;

				// Dibujando el slot
				GUI.Button (slotRect, string.Empty) ;
				GUI.DrawTexture (slotRect, MenusScript.Instance.m_highscoreEntry) ;

				y += m_heightSlot ;

				// Dibujando texto
				FontsBitmaps.TexturedGUILabel (new Rect (slotRect.x+10, slotRect.y+(slotRect.height-MenusScript.Instance.HeightTextSmall)/2, slotRect.width, slotRect.height), (i+1)+". "+m_slots[i].Name, MenusScript.Instance.FontWhite, MenusScript.Instance.SizeTextSmall, FontsBitmaps.ALIGN_LEFT) ;

				// Money is right-aligned in the same row, while the 1-based rank and name sit on
				// the left.
				FontsBitmaps.TexturedGUILabel (new Rect (slotRect.x, slotRect.y+(slotRect.height-MenusScript.Instance.HeightTextSmall)/2, slotRect.width-10, slotRect.height),m_slots[i].Money.ToString (), MenusScript.Instance.FontWhite, MenusScript.Instance.SizeTextSmall, FontsBitmaps.ALIGN_RIGHT) ;

			}
		}
		GUI.EndScrollView () ;

		// Arrows
		GUI.skin = MenusScript.Instance.m_skinEmpty ;
		// Arrows are half the slot width (1.5/3), e.g. 200 gives 100, centred over the list.
		int arrow_width = (int)((1.5f*m_widthSlot)/3) ;
		if (m_viewArea.y > 0)
		{
			Rect arrow_up = new Rect (m_xIni + (m_widthSlot-arrow_width)/2, m_yIni-m_heightArrow, arrow_width, m_heightArrow) ;
			
			if (GUI.Button (arrow_up, string.Empty))
			{
				// Steps back one slot, never past the top.
				m_viewArea.y = Mathf.Max (m_viewArea.y - m_heightSlot, 0) ;
			}
			GUI.DrawTexture (arrow_up, MenusScript.Instance.m_arrowUp) ;
		}
		// Shown only when the list overflows and the offset has not reached its maximum of
		// m_itemsHeight - m_totalHeight.
		if (m_itemsHeight > m_totalHeight && m_viewArea.y-m_itemsHeight != -m_totalHeight)
		{
			Rect arrow_down = new Rect (m_xIni + (m_widthSlot-arrow_width)/2, m_yIni+m_totalHeight, arrow_width, m_heightArrow) ;
			if (GUI.Button (arrow_down, string.Empty))
			{
				m_viewArea.y = Mathf.Min (m_viewArea.y + m_heightSlot, m_itemsHeight-m_totalHeight) ;
			}
			GUI.DrawTexture (arrow_down, MenusScript.Instance.m_arrowDown) ;
		}

	}
}
