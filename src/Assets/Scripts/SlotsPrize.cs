/*
 * Runs a timed prize reel that lands on one ball type and adds that type's amount to the player's
 * stock. The constructor takes a prize amount per type, picks a random scroll speed and starting
 * slot, and goes straight to the stopped state when only one type has a prize. Each DrawSlotsPrize
 * call runs Logic and then the current state. In STATE_RUN the reel scrolls and tracks the row
 * under its marker until a touch or five seconds stop it. STATE_STOP shows the result and credits
 * BallManager, and after two seconds it moves to STATE_NULL, which HasFinished reports. Unlike in
 * Slots, m_selectedSlot here holds a BallManager type index.
 */
using UnityEngine;

public class SlotsPrize : StateManagerNoMono
{	
	public const int STATE_RUN = 0;
	public const int STATE_STOP = 1;
	public const int STATE_NULL = -1;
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
	
	private int m_selectedSlot = -1;
	/// <summary>
	/// The type index under the reel marker, or -1 for the empty row. It is updated while drawing
	/// in STATE_RUN and copied to m_selectedSlot when the reel stops.
	/// </summary>
	private int m_selectedThing = -1;
	/// <summary>
	/// Prize amount per BallManager type; only types above 0 appear on the reel.
	/// </summary>
	private int[] m_amountBalls;

	private int m_speedScroll;
	
	public SlotsPrize(cInterface _interface, int _xIni, int _yIni, int _widthSlot, int _heightSlot, int _totalHeight, int _ballNormal, int _ballIce, int _ballBig, int _ballExplode, int _ballGuided, int _ballThree, int _ballNuclear)
	{
		m_interface = _interface;
		
		m_xIni = _xIni;
		m_yIni = _yIni;
		m_widthSlot = _widthSlot;
		m_heightSlot = _heightSlot;
		m_totalHeight = _totalHeight;
		
		m_selectedSlot = -1;
		
		m_amountBalls = new int[BallManager.TOTAL_NUMBER_BALLS];
		
		m_amountBalls[BallManager.BALL_NORMAL] = _ballNormal;
		m_amountBalls[BallManager.BALL_ICE] = _ballIce;
		m_amountBalls[BallManager.BALL_BIG] = _ballBig;
		m_amountBalls[BallManager.BALL_EXPLODE] = _ballExplode;
		m_amountBalls[BallManager.BALL_GUIDED] = _ballGuided;
		m_amountBalls[BallManager.BALL_THREE] = _ballThree;
		m_amountBalls[BallManager.BALL_NUCLEAR] = _ballNuclear;

		// Speed in pixels per second, chosen at random from Screen.height / 2.5 up to 99 more; for
		// example, a 1000 px tall screen gives 400 to 499.
		int speed = (int)(Screen.height / 2.5f);
		m_speedScroll = Random.Range(speed, speed +100);

		m_slotsArea = new Rect(m_xIni, m_yIni, m_widthSlot, m_totalHeight);
		m_viewArea = new Rect(0, 0, m_widthSlot, m_totalHeight);
		// Random.Range with int arguments excludes the maximum, so the reel starts on a whole slot
		// from 0 up to one less than the number of prize types.
		m_viewArea.y = m_heightSlot * Random.Range(0, GetTotalNumberBalls());
		// With only one prize type there is nothing to spin, so that type is the result.
		if(GetTotalNumberBalls() == 1)
		{
			m_selectedSlot = GetFirstNumberBall();
			ChangeState(STATE_STOP);
		}
		else
		{
			ChangeState(STATE_RUN);
		}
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
		if(m_state == STATE_RUN && m_slotsArea.Contains(position))
		{
			int X = (int)(position.x - m_xIni);
			int Y = (int)(position.y - m_yIni);

			// Takes whatever row the reel marker is on at this moment. Before any STATE_RUN draw
			// that value is still -1, which gives no prize.
			m_selectedSlot = m_selectedThing;
			ChangeState(STATE_STOP);
		}
	}
	
	private int GetTotalNumberBalls()
	{
		int i;
		int cont = 0;
		for(i = 0; i < BallManager.TOTAL_NUMBER_BALLS; i++)
		{
			if(m_amountBalls[i] > 0)
			{
				cont++;
			}
		}
		return cont;
	}
	
	private int GetFirstNumberBall()
	{
		for(int i = 0; i < BallManager.TOTAL_NUMBER_BALLS; i++)
		{
			if(m_amountBalls[i] > 0)
			{
				return i;
			}
		}
		// -1 when no type has a prize.
		return -1;
	}

	public bool HasFinished()
	{
		return m_state == STATE_NULL;
	}

	public void DrawSlotsPrize()
	{
		Logic();
		switch(m_state)
		{
		case STATE_RUN:
			// Advances by speed times frame time, and wraps to 0 once the offset passes one slot
			// beyond the number of prize types.
			m_viewArea.y += m_speedScroll * Time.deltaTime;
			if((GetTotalNumberBalls() + 1) * m_heightSlot < m_viewArea.y)
			{
				m_viewArea.y = 0;
			}

			int i;
			int auxY = 0;

			// The countdown shows 5 minus the whole elapsed seconds; for example, 1.7 s shows 4.
			FontsBitmaps.TexturedGUILabel(new Rect(0, m_slotsArea.y - WorldEngine.Instance.HeightText - 2, Screen.width, WorldEngine.Instance.HeightText), "PRESS FOR PRIZE " + (5 - (int)m_timeAcum), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);

			GUI.BeginScrollView(m_slotsArea, m_scrollPosition, m_viewArea);
			// Nine rows: indices below 7 are ball types, drawn only when they have a prize; 7 is
			// always an empty ball; 8 repeats the first prize type. The strip is therefore the
			// prize count plus two slots tall.
			for(i = 0; i < 9; i++)
			{
				Rect slot = new Rect(0, auxY, m_widthSlot, m_heightSlot);
				int selectedposicion = -1;
				if(i < 7)
				{
					if(m_amountBalls[i] > 0)
					{
						GUI.Button(slot,string.Empty);
						GUI.DrawTexture(new Rect(4, auxY+4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballsTextures[i]);
						auxY += m_heightSlot;
						
						FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + 4, slot.width, slot.height), BallManager.Instance.GetTitleBall(i), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
						FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + slot.height - WorldEngine.Instance.HeightTextTiny - 4, slot.width, slot.height), m_amountBalls[i].ToString(), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
						selectedposicion = i;
					}
				}
				else if(i == 7)
				{
					GUI.DrawTexture(new Rect(4, auxY+4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballEmpty);
					GUI.Button(slot,string.Empty);
					auxY += m_heightSlot;
					selectedposicion = -1;
				}
				else
				{
					int firstBall = GetFirstNumberBall();
					GUI.Button(slot,string.Empty);
					GUI.DrawTexture(new Rect(4, auxY+4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballsTextures[firstBall]);
					auxY += m_heightSlot;
					
					FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + 4, slot.width, slot.height), BallManager.Instance.GetTitleBall(firstBall), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
					FontsBitmaps.TexturedGUILabel(new Rect(slot.x, slot.y + slot.height - WorldEngine.Instance.HeightTextTiny - 4, slot.width, slot.height), m_amountBalls[firstBall].ToString(), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
					selectedposicion = firstBall;
				}
				// auxY is now the row's bottom edge. A drawn row counts as under the marker when
				// that edge is within m_widthSlot of the offset plus half the slot width. Later
				// rows overwrite earlier matches, so the last matching row wins.
				if((i >= 7 || m_amountBalls[i] > 0) && Mathf.Abs(m_viewArea.y + (m_widthSlot / 2) - auxY) < m_widthSlot)
				{
					m_selectedThing = selectedposicion;
				}
			}
			GUI.EndScrollView();

			m_timeAcum += Time.deltaTime;
			// After five seconds the reel stops on the current marker row, matching the countdown
			// in the label.
			if(m_timeAcum > 5)
			{
				m_selectedSlot = m_selectedThing;
				ChangeState(STATE_STOP);
			}
			break;
		case STATE_STOP:
			// Credits the prize to BallManager only on the pass where m_iterator is 1, so it is
			// not added again on the other frames of this state.
			if(m_iterator == 1 && m_selectedSlot != -1)
			{
				BallManager.Instance.AmountBalls[m_selectedSlot] += m_amountBalls[m_selectedSlot];
			}

			// The stopped view shows only the winning ball at the top, or the empty ball with
			// NOTHING when m_selectedSlot is -1.
			m_viewArea.y = 0;
			if(m_selectedSlot != -1)
			{
				FontsBitmaps.TexturedGUILabel(new Rect(0, m_slotsArea.y - WorldEngine.Instance.HeightText, Screen.width, WorldEngine.Instance.HeightText), "BALL " + BallManager.Instance.GetTitleBall(m_selectedSlot), WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			}
			GUI.BeginScrollView(m_slotsArea, m_scrollPosition, m_viewArea);
			if(m_selectedSlot != -1)
			{
				GUI.DrawTexture(new Rect(4, 4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballsTextures[m_selectedSlot]);
			}
			else
			{
				GUI.DrawTexture(new Rect(4, 4, m_widthSlot - 8, m_heightSlot - 8), m_interface.m_ballEmpty);
			}
			GUI.EndScrollView();

			if(m_selectedSlot != -1)
			{
				FontsBitmaps.TexturedGUILabel(new Rect(0, m_slotsArea.y + m_heightSlot, Screen.width, WorldEngine.Instance.HeightText), "X" + m_amountBalls[m_selectedSlot], WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			}
			else
			{
				FontsBitmaps.TexturedGUILabel(new Rect(0, m_slotsArea.y + m_heightSlot, Screen.width, WorldEngine.Instance.HeightText), "NOTHING", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_MIDDLE);
			}
			
			m_timeAcum += Time.deltaTime;
			// After the result has been shown for two seconds the reel ends, and HasFinished then
			// returns true.
			if(m_timeAcum > 2)
			{
				ChangeState(STATE_NULL);
				Destroy();
			}
			break;
		}
	}
}
