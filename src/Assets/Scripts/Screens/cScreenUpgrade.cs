/*
 * Shop screen: each ball type gets a row with an icon, title, owned count, hearts for damage, and
 * a buy or unlock button, and BACK, CLEAR and NEXT sit along the bottom. Buying spends
 * Global.Money and unlocking spends Global.Experience, writing into the BallManager arrays indexed
 * by ball number. Every action method returns early while a dialog is open, so the screen is still
 * drawn but does nothing. Locks apply only in three-strikes mode, where NEXT saves the ball data
 * and CLEAR resets the level values.
 */
using UnityEngine;

public class cScreenUpgrade : StateManager
{
    // State machine
    public const int STATE_NULL = -1;
    
    // Rest
    public GUISkin  m_skin;
	public GUISkin  m_skinEmpty;	
	public GUISkin  m_skinMoney;	
	public GUISkin  m_skinPremium;	
    public Texture2D  m_background;
    public Texture2D  m_backgroundShop;
    public Texture2D  m_backgroundDescription;
    public Texture2D  m_backgroundTitle;
    public Texture2D  m_lock;
    public Texture2D  m_lockGreen;
    public Texture2D  m_heart;
    public Texture2D[]  m_ballsTextures;
        
    // Use this for initialization
    public cScreenUpgrade() 
    {
        this.ChangeState(STATE_NULL);
    }

    void Start()
    {                
    }

    void Destroy()
    {                
    }

    void BuyPremium(int _ball)
    {
		if(WorldEngine.Instance.DialogEngine != null)return;

    }

    /// <summary>
    /// The callers check that z is not 0 and that money covers the price; this method does not
    /// check again, so any new caller must.
    /// </summary>
    void BuyBall(int _ball)
    {
		if(WorldEngine.Instance.DialogEngine != null)return;
        Global.Money -= BallManager.Instance.PriceBalls[_ball];        
        BallManager.Instance.AmountBalls[_ball] += 1;
        WorldEngine.Instance.PlaySoundFxSelection();
    }

    /// <summary>
    /// The callers check that experience covers the cost; this method subtracts it without
    /// checking.
    /// </summary>
    void UnlockBall(int _ball)
    {
		if(WorldEngine.Instance.DialogEngine != null)return;
        Global.Experience -= BallManager.Instance.ExperienceBalls[_ball];
        BallManager.Instance.UnlockedBalls[_ball] = true;
        WorldEngine.Instance.PlaySoundFxSelection();
    }

    void ClearValues()
    {
		if(WorldEngine.Instance.DialogEngine != null)return;
        WorldEngine.Instance.PlaySoundFxSelection();
        if (Global.GameMode == Global.GAME_MODE_3_STRIKES)
        {
            // In other modes, CLEAR only plays the sound.
            BallManager.Instance.ResetLevelValues();
        }
    }

    void NextScreen()
    {
		if(WorldEngine.Instance.DialogEngine != null)return;
        WorldEngine.Instance.PlaySoundFxSelection();
		// only save low modes
		if (Global.GameMode == Global.GAME_MODE_3_STRIKES)
        {
        	BallManager.Instance.Save();
		}
		WorldEngine.Instance.StartPresentation();
    }

    void OnGUI()
    {
		GUI.skin = m_skinEmpty;
					
	    Global.DrawScaled(new Rect(0, 0, Screen.width, Screen.height), WorldEngine.Instance.backgroundGame);
		
		int width = 9 * Screen.width / 10;
		Rect rShop = new Rect((Screen.width- width) / 2, Screen.height / 15, width, 8 * Screen.height / 10);
		// DrawScaled returns the rectangle it actually used, and all later layout is derived from
		// that, so a scaled panel moves every row with it.
		rShop = Global.DrawScaled(rShop, m_backgroundShop);
		int widthTitle = (int)(rShop.width / 1.7f);
		int heightTitle = Screen.height / 12;
		// The title tab is aligned to the panel's right edge and overlaps its top by a third of
		// its own height.
		Rect rTitle = new Rect(rShop.x + rShop.width - widthTitle, rShop.y - heightTitle / 3, widthTitle, heightTitle);
		GUI.DrawTexture(rTitle, m_backgroundTitle);
		FontsBitmaps.TexturedGUILabel(new Rect(rTitle.x + rTitle.width / 10, rTitle.y +(rTitle.height - WorldEngine.Instance.HeightText)/2-3, rTitle.width, rTitle.height), "SHOP", WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeText, FontsBitmaps.ALIGN_LEFT);
		int yPos = (int)(rTitle.y + rTitle.height + WorldEngine.Instance.HeightTextTiny / 3);
		int xPos = (int)(rTitle.x);
		FontsBitmaps.TexturedGUILabel(new Rect(xPos, yPos, rTitle.width, WorldEngine.Instance.HeightTextTiny), "MONEY " + Global.Money + "$", WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_RIGHT);
		// The money and experience lines are stacked 4/3 of the tiny text height apart,
		// right-aligned under the title.
		yPos += (int)(4 * WorldEngine.Instance.HeightTextTiny / 3);
		FontsBitmaps.TexturedGUILabel(new Rect(xPos, yPos, rTitle.width, WorldEngine.Instance.HeightTextTiny), "EXPERIENCE " + Global.Experience, WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_RIGHT);
		
		int slotY = 0;
		int marginTop = (int)(rShop.height / 5);
		slotY = (int)(rShop.y + marginTop);
		// The top fifth of the panel is the header, and the rest is split into seven rows whatever
		// TOTAL_NUMBER_BALLS is. For example, a panel 800 tall gives a margin of 160 and rows of
		// 91.
		int slotHeight = (int)((rShop.height - marginTop) / 7);
		int xIniSlot = (int)(rShop.x + 5);
		// The description starts to the right of the square icon, which is slotHeight wide, plus 6
		// pixels.
		int xDescriptionSlot = xIniSlot + slotHeight + 6;
		for(int z = 0; z < BallManager.TOTAL_NUMBER_BALLS; ++z)
		{
			GUI.skin = m_skinEmpty;
			Rect rImage = new Rect(xIniSlot+3,slotY + 3, slotHeight - 6, slotHeight - 6);
			Rect rDescription = new Rect(xDescriptionSlot-6,rImage.y, rShop.width - 12 - slotHeight, rImage.height);
			GUI.DrawTexture(rDescription, m_backgroundDescription);
			FontsBitmaps.TexturedGUILabel(new Rect(xDescriptionSlot, slotY + slotHeight / 10, 0, WorldEngine.Instance.HeightTextTiny), BallManager.Instance.GetTitleBall(z), WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_LEFT);
			// The invisible icon button duplicates the row's action. A locked ball in
			// three-strikes mode is unlocked if experience suffices, and otherwise nothing
			// happens. Any other ball except index 0 is bought if money suffices.
			if(GUI.Button(new Rect(rImage.x,rImage.y,rImage.width,rImage.height), string.Empty))
			{
				if(!BallManager.Instance.UnlockedBalls[z] && Global.GameMode == Global.GAME_MODE_3_STRIKES)
				{
					if(Global.Experience >= BallManager.Instance.ExperienceBalls[z])
						UnlockBall(z);
				}
				else if(z != 0 && Global.Money >= BallManager.Instance.PriceBalls[z])
				{
					BuyBall(z);
				}
			}
			// The icon is drawn after the invisible button so it shows on top. m_ballsTextures
			// needs one entry per ball index.
			GUI.DrawTexture(rImage,	m_ballsTextures[z]);
			
			if(!BallManager.Instance.UnlockedBalls[z] && Global.GameMode == Global.GAME_MODE_3_STRIKES)
			{
				// Draw
				Global.DrawRect(new Rect(rImage.x,rImage.y,rImage.width + rDescription.width, rImage.height), Color.black, 0.5f);
				int widthLock = slotHeight - 20;
				int lockFinal = widthLock * 4 / 5;
				// m_lock marks a ball the player cannot yet afford in experience. m_lockGreen plus
				// an UNLOCK button marks one that can be unlocked now.
				if(BallManager.Instance.ExperienceBalls[z] > Global.Experience)
				{
					GUI.DrawTexture(new Rect(xIniSlot + rImage.width - lockFinal / 2,slotY+10,lockFinal, widthLock), m_lock);				
				}
				else
				{
					GUI.DrawTexture(new Rect(xIniSlot + rImage.width - lockFinal / 2,slotY+10,lockFinal, widthLock), m_lockGreen);				
					
					int widthUnlock = (int)(5f * rDescription.width / 10f);
					int heightUnlock = (int)(8f * rDescription.height / 10f);
					Rect rUnlock = new Rect(rDescription.x + rDescription.width - widthUnlock-5, rDescription.y + (rDescription.height - heightUnlock) / 2, widthUnlock, heightUnlock);
					GUI.skin = m_skin;
					if(GUI.Button(rUnlock, string.Empty))
					{
						UnlockBall(z);
					}
					FontsBitmaps.TexturedGUILabel(new Rect(rUnlock.x, rUnlock.y + (rUnlock.height - WorldEngine.Instance.HeightTextMicro) / 2, rUnlock.width, rUnlock.height), "UNLOCK " + BallManager.Instance.ExperienceBalls[z], WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextMicro, FontsBitmaps.ALIGN_MIDDLE);					
				}								
			}
			else
			{
				FontsBitmaps.TexturedGUILabel(new Rect(xDescriptionSlot,slotY +  (slotHeight - WorldEngine.Instance.HeightTextSmall - 4),slotHeight,WorldEngine.Instance.HeightTextSmall), BallManager.Instance.AmountBalls[z] + "", WorldEngine.Instance.FontWhite, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_LEFT);												
				// One heart is drawn per full 100 damage, so 250 gives 2. The hearts run leftward
				// from near the icon's right edge.
				int impactsAmount = BallManager.Instance.DamageBalls[z] / 100;
				int heightHeart = slotHeight / 5;
				int xIniHeart = xIniSlot + slotHeight - slotHeight / 15;
				int yIniHeart = slotY + slotHeight - heightHeart -2;
				
				for(int im = 0; im < impactsAmount; ++im)
				{
					xIniHeart -= heightHeart;
					Rect rHeart = new Rect(xIniHeart, yIniHeart, heightHeart, heightHeart);
					GUI.DrawTexture(rHeart, m_heart);
				} 
				
							
				// The buy button appears only for balls other than index 0, and only when the
				// price is affordable.
				if(z != 0 && BallManager.Instance.PriceBalls[z] <= Global.Money)
				{
					
					int widthBuy = (int)(3f * rDescription.width / 8f);
					int heightBuy = (int)(6f * rDescription.height / 8f);
					Rect rBuy = new Rect(rDescription.x + rDescription.width - widthBuy-5, rDescription.y + (rDescription.height - heightBuy) / 2, widthBuy, heightBuy);
					GUI.skin = m_skinMoney;
					if(GUI.Button(rBuy, string.Empty))
					{
						BuyBall(z);
					}
					FontsBitmaps.TexturedGUILabel(new Rect(rBuy.x, rBuy.y + (rBuy.height - WorldEngine.Instance.HeightTextTiny) / 2, rBuy.width, rBuy.height), BallManager.Instance.PriceBalls[z] + "$", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextTiny, FontsBitmaps.ALIGN_MIDDLE);
				}
			}
			slotY += slotHeight;
		}
		
		GUI.skin = m_skin;
		int widthButton = 5 * Screen.width / 16;
        int heightButton = Screen.height / 10;
		
        // The bottom buttons are a tenth of the height minus 5 pixels, sitting flush on the
        // screen's bottom edge.
        Rect rLeft = new Rect(5, Screen.height-heightButton, widthButton, heightButton-5);
		if(GUI.Button(rLeft, string.Empty))
		{
			// BACK checks for a dialog inline because it calls the engine directly. Returning here
			// also skips drawing CLEAR and NEXT for this pass.
			if(WorldEngine.Instance.DialogEngine != null)return;
			if(Global.GameMode == Global.GAME_MODE_3_STRIKES)
			{
		    	WorldEngine.Instance.ExitToMenuAndMap();
			}else{
				WorldEngine.Instance.ExitToGameModeSelection();
			}
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rLeft.x, rLeft.y + (rLeft.height - WorldEngine.Instance.HeightTextSmall)/2, rLeft.width, rLeft.height), "BACK", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
		
		Rect rCenter = new Rect((Screen.width- widthButton) / 2, Screen.height-heightButton, widthButton, heightButton-5);
		if(GUI.Button(rCenter, string.Empty))
		{
			ClearValues();
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rCenter.x, rCenter.y + (rCenter.height - WorldEngine.Instance.HeightTextSmall)/2, rCenter.width, rCenter.height), "CLEAR", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);

		Rect rRight = new Rect(Screen.width - widthButton - 5, Screen.height - heightButton, widthButton, heightButton-5);
		if(GUI.Button(rRight, string.Empty))
		{
			NextScreen();
		}
		FontsBitmaps.TexturedGUILabel(new Rect(rRight.x, rRight.y + (rRight.height - WorldEngine.Instance.HeightTextSmall)/2, rRight.width, rRight.height), "NEXT", WorldEngine.Instance.Font1, WorldEngine.Instance.SizeTextSmall, FontsBitmaps.ALIGN_MIDDLE);
		
    }

}
