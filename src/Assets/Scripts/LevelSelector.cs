/*
 * Runs the level-select map. Level positions and city names are read from an XML asset into Level
 * objects. Each frame, Logic scales the map image to the screen, draws the finished route with
 * stars, and moves a girl sprite toward the next city. Init must run before Logic, because Logic
 * indexes the list and sprites that Init fills. The states run RUNNING (a five-second walk), then
 * TITLE (a black band grows for one second), then IDLE (the band with level number and city name).
 * A first level with no previous city starts at TITLE.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;


/// <summary>
/// One map entry read from a level XML node. x and y must be integer pixel coordinates on the map
/// image: int.Parse throws on any other text, and a missing attribute fails when reading Value.
/// </summary>
public class Level {
	public Vector2 Position;
	public string City;
	
	public Level(XmlNode dataXML){
		Position = new Vector2(int.Parse(dataXML.Attributes["x"].Value), int.Parse(dataXML.Attributes["y"].Value));
		City = dataXML.Attributes["city"].Value;
		Debug.Log("Level::Constructor::Position("+Position+"), City("+City+")");
	}
}

public class LevelSelector : StateManager {
	
	//Estados
	public const int STATE_RUNNING						= 0;
	public const int STATE_TITLE						= 1;
	public const int STATE_IDLE							= 2;
	public const int STATE_NULL							= -1;
	
	//Elementos
	XmlDocument m_xmlLevel;
	/// <summary>
	/// Levels in document order. Index Global.Level is the destination city, and the index before
	/// it is where the walk starts.
	/// </summary>
	List<Level> m_levels;
	FrameSprite m_girl;
	FrameSprite m_destination;
	/// <summary>
	/// Screen rectangle the map image was last drawn into. It is refreshed every Logic call, and
	/// ImageToWorld depends on it.
	/// </summary>
	Rect m_rectImage;
	int m_currentLevel;
	int m_nextLevel;
	int m_heightTitle;
	
	/// <summary>
	/// Start and end of the walk in screen coordinates, plus the unit direction and length between
	/// them. They are filled on the first Logic call because they need m_rectImage.
	/// </summary>
	Vector2 m_initialPosition;
	Vector2 m_targetPosition;
	Vector2 m_normalDirection;
	float	m_distance;
	
	bool m_initedCoordinates;
	
	//GameObjects
	public Texture2D m_imageMenuPlay;
	
	public TextAsset levelSelectorXML;
	public GameObject girl;
	public GameObject destination;
	public Texture2D m_black;
	public Texture2D m_backgroundTitle;
	public Texture2D m_starCompleted;
	
	#region Initialization
	public LevelSelector(){
		ChangeState(STATE_NULL);
	}
	
	public void Init(){
		m_xmlLevel = new XmlDocument();
		m_xmlLevel.LoadXml(levelSelectorXML.text);
		
		var nodeList = m_xmlLevel.GetElementsByTagName("level");
		m_levels = new List<Level>(); 
		foreach(XmlNode node in nodeList){
			m_levels.Add(new Level(node));
		}
		
		m_girl = girl.GetComponent<FrameSprite>();
		m_girl.InitAnimation();
		
		m_destination = destination.GetComponent<FrameSprite>();
		m_destination.InitAnimation();
		
		m_destination.ChangeAnimation(FrameSprite.ANIMATION_DESTINATION,true,FrameSprite.ALIGN_CENTER,Screen.height/12,Screen.height/12);
		
		// On level 0 the start index is -1, so no walk is shown. Global.Level must be a valid
		// index into m_levels, or the city lookup below throws.
		m_currentLevel = Global.Level-1;
		m_nextLevel = Global.Level;
		
		Global.City = m_levels[m_nextLevel].City.ToUpper();
		m_heightTitle = Screen.height/6;
		
		if(m_currentLevel < 0){
			ChangeState(STATE_TITLE);
		}else{
			ChangeState(STATE_RUNNING);
		}
	}
	
	void Start () {
	}
	
	
	public void Destroy(){
	}
	#endregion
	
	#region Functions
	/// <summary>
	/// Maps a point in map-image pixels to screen space by the ratio of drawn size to texture size.
	/// Example: a 1024-wide texture drawn 512 wide from x 100 maps image x 200 to 100 +
	/// 200*512/1024 = 200.
	/// </summary>
	public Vector2 ImageToWorld(Vector2 _pos){
		
		float x = _pos.x * m_rectImage.width/m_imageMenuPlay.width;
		float y = _pos.y * m_rectImage.height/m_imageMenuPlay.height;
		return new Vector2(m_rectImage.x+x,m_rectImage.y+y);
	}
	
	public void RenderPath(Vector2 _currentPosition){
		int i;
		for (i = 0; i<m_nextLevel-1; i++){
			Global.DrawLine(ImageToWorld(m_levels[i].Position),ImageToWorld(m_levels[i+1].Position), Screen.height/120, new Color(234.0f/255.0f,33.0f/255.0f,115.0f/255.0f));
		}
		// After the loop, i is m_nextLevel-1, or 0 when m_nextLevel is 0 or 1.
		Global.DrawLine(ImageToWorld(m_levels[i].Position),_currentPosition, Screen.height/120, new Color(234.0f/255.0f,33.0f/255.0f,115.0f/255.0f));
		if(m_nextLevel!=0){
			int sizeStar = Screen.height/20;
			for (i = 0; i<m_nextLevel-1; i++){
				Vector2 cityPoint = ImageToWorld(m_levels[i].Position);
				GUI.DrawTexture(new Rect(cityPoint.x-sizeStar/2,cityPoint.y-sizeStar/2, sizeStar,sizeStar), m_starCompleted);
			}
			Vector2 cityPointStar = ImageToWorld(m_levels[i].Position);
			GUI.DrawTexture(new Rect(cityPointStar.x-sizeStar/2,cityPointStar.y-sizeStar/2, sizeStar,sizeStar), m_starCompleted);
		}
	}
	
	public override void Logic(){
		
		base.Logic();
		
		int auxY, height, width, offsetText;
		height = Screen.height/12;
		width = Screen.width/2;
		// Must come before the coordinate setup below, which converts positions through this
		// rectangle.
		m_rectImage = Global.DrawScaled(new Rect(0,0, Screen.width, Screen.height), m_imageMenuPlay);
		
		
		
		// Runs once, so a later change of m_rectImage does not move these cached positions.
		if(!m_initedCoordinates){
			m_initedCoordinates = true;
			if(m_currentLevel>=0){
				m_initialPosition = ImageToWorld(m_levels[m_currentLevel].Position);
				m_targetPosition = ImageToWorld(m_levels[m_nextLevel].Position);
				m_normalDirection = m_targetPosition - m_initialPosition;
				m_distance = Vector2.Distance(m_targetPosition,m_initialPosition);
				m_normalDirection.Normalize();
			}else{
				m_targetPosition = ImageToWorld(m_levels[m_nextLevel].Position);
			}
		}
		
		offsetText = (Screen.width - width)/2;
		auxY = 0;
		
		int sizeFinger = Screen.height/10;
		// Example at a screen height of 720: sizeFinger is 72, offsetGirl is 50, and the girl is
		// drawn 9 px below the anchor point.
		int offsetGirl = 7*sizeFinger/10;
		
		switch(m_state){
		case STATE_RUNNING:
			if(m_iterator==1){
				// The boolean argument is true when the start lies to the right of the target.
				m_girl.ChangeAnimation(FrameSprite.ANIMATION_SELECTED_RUN, true,FrameSprite.ALIGN_CENTER_BOTTOM,(m_initialPosition.x>m_targetPosition.x),offsetGirl, sizeFinger);
			}
			
			m_timeAcum+=Time.deltaTime;
			if(m_timeAcum<5.0f){
				// Linear walk over 5 s. With a distance of 200, after 2.5 s the girl is 100 px
				// from the start along m_normalDirection.
				Vector2 girlPosition = m_initialPosition + m_normalDirection*(m_distance*m_timeAcum/5.0f);
				RenderPath(girlPosition);
				m_destination.Render(m_targetPosition.x,m_targetPosition.y);
				m_girl.Render(girlPosition.x,girlPosition.y+sizeFinger/8);
			}else{
				ChangeState(STATE_TITLE);
			}
		break;
		
		case STATE_TITLE:
			if(m_iterator==1){
				m_girl.ChangeAnimation(FrameSprite.ANIMATION_SELECTED_IDLE, true,FrameSprite.ALIGN_CENTER_BOTTOM,(m_initialPosition.x>m_targetPosition.x),offsetGirl, sizeFinger);
			}
			
			m_timeAcum+=Time.deltaTime;
			
			// The band grows with elapsed time while staying centred on the title strip's midline.
			// At 1 s it reaches the full m_heightTitle.
			float heightTitle = m_heightTitle*m_timeAcum;
			GUI.DrawTexture(new Rect(0,auxY+m_heightTitle/2-heightTitle/2.0f,Screen.width,heightTitle),m_black);
			
			if(m_timeAcum>1.0f){
				ChangeState(STATE_IDLE);
			}
			RenderPath(m_targetPosition);
			m_destination.Render(m_targetPosition.x,m_targetPosition.y);
			m_girl.Render(m_targetPosition.x,m_targetPosition.y+sizeFinger/8);
		break;
		
		case STATE_IDLE:
			if(m_iterator==1){
				m_girl.ChangeAnimation(FrameSprite.ANIMATION_SELECTED_IDLE, true,FrameSprite.ALIGN_CENTER_BOTTOM,(m_initialPosition.x>m_targetPosition.x),offsetGirl, sizeFinger);
			}
			Rect _rect = new Rect(0,auxY,Screen.width, m_heightTitle);
			GUI.DrawTexture(_rect,m_black);
			auxY+=5;
			Rect _rectCity = new Rect(25, auxY, Screen.width-50, height);
			int widthRectLevel = 2*Screen.width/3;
			GUI.DrawTexture(new Rect((Screen.width-widthRectLevel)/2,auxY,widthRectLevel, height ), m_backgroundTitle);
			// Shows a one-based level number, so Global.Level 0 reads Level-1.
			FontsBitmaps.TexturedGUILabel(new Rect(_rectCity.x,auxY+(height-MenusScript.Instance.HeightText)/2.0f-5,_rectCity.width, _rectCity.height),"Level-"+(Global.Level+1), MenusScript.Instance.FontWhite, MenusScript.Instance.SizeText);
			
			auxY += height+10;
			FontsBitmaps.TexturedGUILabel(new Rect(_rect.x, auxY, Screen.width, m_heightTitle),m_levels[m_nextLevel].City.ToUpper(), MenusScript.Instance.Font1, MenusScript.Instance.SizeText);
			RenderPath(m_targetPosition);
			m_destination.Render(m_targetPosition.x,m_targetPosition.y);
			m_girl.Render(m_targetPosition.x,m_targetPosition.y+sizeFinger/8);
			
		break;
		}
	}
	#endregion
}
