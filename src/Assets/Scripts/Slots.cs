/*
 * Shows the ball types the player owns as a vertically scrolling column of slots, and lets a touch
 * pick one of them. DrawSlots draws one slot for each type with a nonzero count in BallManager,
 * and records the hit area and content height that the finger handlers use; until it has run, the
 * hit area is empty. A drag that starts inside the area scrolls by moving m_viewArea.y, which acts
 * as the pixel scroll offset, and a release that barely moved counts as a tap on the slot under
 * it. SetSelectedSlot turns a position among owned types into a BallManager index for WorldEngine.
 */
using UnityEngine;

public class Slots : StateManager
{
	private cInterface m_interface;
	
	private Rect m_slotsArea;
	private Rect m_viewArea;	
	private int m_fixedYArea;

	private bool m_stateScrollSlots;
	private Vector2 m_scrollPosition = Vector2.zero;

	private int m_xIni;
	private int m_yIni;
	private int m_widthSlot;
	private int m_heightSlot;
	private int m_totalHeight;
	private int m_itemsHeight;
	private int m_heightArrow;
	
	/// <summary>
	/// Position among owned ball types only, where 0 is the first type with a nonzero count. It is
	/// -1 after a tap below the last slot, and the constructor starts it at 0.
	/// </summary>
	private int m_selectedSlot = -1;
	
	public Slots(cInterface _interface, int _xIni, int _yIni, int _widthSlot, int _heightSlot, int _totalHeight, int _heightArrow)
	{
		m_interface = _interface;

		m_xIni = _xIni;
		m_yIni = _yIni;
		m_widthSlot = _widthSlot;
		m_heightSlot = _heightSlot;
		m_totalHeight = _totalHeight;
		m_heightArrow = _heightArrow;
		
		m_selectedSlot = 0;
	}
	
	public int SelectedSlot
	{
		get{return m_selectedSlot;}
	}
	
	private void Destroy()
	{
		
	}

	public void OnFingerDown(Vector2 position)
	{
		if(m_slotsArea.Contains(position))
		{
			// Blocks other game input while the finger is on the list; OnFingerUp clears this on
			// every release, whether or not a scroll began.
			WorldEngine.Instance.DisableInteraction = true;

			m_stateScrollSlots = true;
			// Remembers the offset at touch-down so that each move is applied from it rather than
			// accumulating.
			m_fixedYArea = (int)m_viewArea.y;
		}
	}
	
	public void OnFingerMove(Vector2 position)
	{
		if(m_stateScrollSlots)
		{
			if(!m_slotsArea.Contains(position))
			{
				// Leaving the area ends the drag, but this last move is still applied below.
				m_stateScrollSlots = false;
			}
			// The new offset is the offset at touch-down plus Screen.height, minus the touch-down
			// y, minus the current y.
			m_viewArea.y = m_fixedYArea + (Screen.height - WorldEngine.Instance.FingerDownPosition.y - position.y);

			if(m_viewArea.y < 0)
			{
				m_viewArea.y = 0;
			}
			
			// Keeps the offset within 0 to m_itemsHeight - m_totalHeight, or at 0 when the list
			// fits. For example, 5 owned types with m_heightSlot 60 give m_itemsHeight 300, and
			// with m_totalHeight 180 the offset stops at 120.
			if(m_itemsHeight < m_totalHeight)
			{
				m_viewArea.y = 0;
			}
			else if(m_viewArea.y > m_itemsHeight - m_totalHeight)
			{
				m_viewArea.y = m_itemsHeight - m_totalHeight;
			}
		}

	}
	
	public void OnFingerUp(Vector2 position)
	{
		if(m_stateScrollSlots)
		{
			m_stateScrollSlots = false;
			
			// Vertical travel under half a slot height counts as a tap rather than a drag.
			if(Mathf.Abs(WorldEngine.Instance.FingerDownPosition.y - WorldEngine.Instance.FingerUpPosition.y) < m_heightSlot / 2)
			{
				int X = (int)(position.x - m_xIni);
				int Y = (int)(position.y - m_yIni);
				Y += (int)m_viewArea.y;
				// Adding the scroll offset turns the touch into a position in the list. With
				// m_heightSlot 60, offset 120 and a touch 30 px below m_yIni, (30 + 120) / 60 = 2
				// picks the third owned type.
				int tempSelected = Y / m_heightSlot;
				
				if(tempSelected >= 0 && tempSelected < BallManager.Instance.TotalBallsAvailable())
				{
					SetSelectedSlot(tempSelected);
				}
				else
				{
					m_selectedSlot = -1;
				}
			}
		}
		
		WorldEngine.Instance.DisableInteraction = false;
	}
	
	/// <summary>
	/// Walks every ball type, counting only those with a nonzero amount. When the count reaches
	/// _selectedSlot, it stores that position and writes the type's BallManager index to
	/// WorldEngine.BallSelected; if no owned type has that position, both stay unchanged. Choosing
	/// 0 also scrolls back to the top.
	/// </summary>
	public void SetSelectedSlot(int _selectedSlot)
	{
		if(_selectedSlot == 0)
		{
			m_viewArea.y = 0;
		}

		int posicionRelativa = 0;
		for(int i = 0; i < BallManager.TOTAL_NUMBER_BALLS; i++)
		{
			if(BallManager.Instance.AmountBalls[i] > 0)
			{
				if(posicionRelativa == _selectedSlot)
				{
					m_selectedSlot = _selectedSlot;
					WorldEngine.Instance.BallSelected = i;
				}
				posicionRelativa++;
			}
		}
	}
	
	public void DrawSlots()
	{
		m_slotsArea = new Rect(m_xIni, m_yIni, m_widthSlot, m_totalHeight);
		int i;
		int j;
		int auxY = 0;
		GUI.BeginScrollView(m_slotsArea, m_scrollPosition, m_viewArea);

		// Recomputed on each draw so that the scroll limits follow changes in ball counts.
		m_itemsHeight = BallManager.Instance.TotalBallsAvailable() * m_heightSlot;
		int cont = 0;
		for(i = 0; i < BallManager.TOTAL_NUMBER_BALLS; i++)
		{
			if(BallManager.Instance.AmountBalls[i] > 0)
			{
				Rect slot = new Rect(0, auxY, m_widthSlot, m_heightSlot);
				GUI.Button(slot,string.Empty);
				GUI.DrawTexture(new Rect(4, auxY+4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballsTextures[i]);
				if(m_selectedSlot == cont)
				{
					GUI.DrawTexture(new Rect(0, auxY, m_widthSlot, m_heightSlot), m_interface.m_selectedBall);
				}
				auxY += m_heightSlot;
				
				FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + 4, slot.width, slot.height), BallManager.Instance.GetTitleBall(i), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextMicro, FontsBitmaps.ALIGN_MIDDLE);
				FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + slot.height - WorldEngine.Instance.HeightTextTiny - 4, slot.width, slot.height), BallManager.Instance.AmountBalls[i].ToString(), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_RIGHT);

				// One heart per full 100 of damage, truncated: 250 draws 2 hearts and 99 draws
				// none.
				int damageAmount = BallManager.Instance.DamageBalls[i] / 100;
				
				int sizeTextureDamageX = m_widthSlot/5;
				int cruceX = 0;
				// auxY has already moved to the slot's bottom edge. The square hearts, each a
				// fifth of the slot width, sit in a row from the left edge, one and a third heart
				// sizes above that edge.
				int damageY = auxY - sizeTextureDamageX - sizeTextureDamageX / 3;
				for(j = 0; j < damageAmount; j++)
				{
					Rect positionTextureDamage = new Rect(cruceX, damageY, sizeTextureDamageX, sizeTextureDamageX);
					GUI.DrawTexture(positionTextureDamage, m_interface.m_heart);
					cruceX += sizeTextureDamageX;
				}

				cont++;
			}
		}
		GUI.EndScrollView();
	
		int arrowWidth = m_widthSlot * 2 / 3;
		// The up arrow appears only when the list is scrolled down. Each press moves one slot
		// height, and the clamp below corrects any overshoot.
		if (m_viewArea.y > 0) 
		{
			Rect buttonArrowUp = new Rect(m_xIni + (m_widthSlot - arrowWidth) / 2, m_yIni - m_heightArrow, arrowWidth, m_heightArrow);
			if(GUI.Button(buttonArrowUp, string.Empty))
			{
				m_viewArea.y -= m_heightSlot;
			}
			GUI.DrawTexture(buttonArrowUp, m_interface.m_arrowUp);
		}
		// The down arrow appears when the list is taller than the area and the offset has not yet
		// reached its maximum, m_itemsHeight - m_totalHeight.
		if (m_itemsHeight > m_totalHeight && m_viewArea.y - m_itemsHeight != -m_totalHeight)
		{
			Rect buttonArrowDown = new Rect(m_xIni + (m_widthSlot - arrowWidth) / 2, m_yIni + m_totalHeight, arrowWidth, m_heightArrow);
			if(GUI.Button(buttonArrowDown, string.Empty))
			{
				m_viewArea.y += m_heightSlot;
			}
			GUI.DrawTexture(buttonArrowDown, m_interface.m_arrowDown);
		}

		// Same clamp as in OnFingerMove, applied here after arrow presses.
		if(m_viewArea.y < 0)
		{
			m_viewArea.y = 0;
		}
		if(m_itemsHeight < m_totalHeight)
		{
			m_viewArea.y = 0;
		}
		else if(m_viewArea.y > m_itemsHeight - m_totalHeight)
		{
			m_viewArea.y = m_itemsHeight - m_totalHeight;
		}
	}
}
