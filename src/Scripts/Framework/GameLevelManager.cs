/*
 * A singleton that reads a level XML and releases zombie patterns and survivors over time through
 * the board's EnemyManager. Init parses the level once: in survival mode LoadLevel picks
 * generation settings for Global.Level, and otherwise the level's fixed list of entries is loaded.
 * Each frame, Logic runs the survival or normal update while the state is idle. Destroy clears the
 * singleton so that a new instance can be created and initialised.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Xml;
using System.Globalization;

public class GameLevelManager : StateManager 
{
	public const int STATE_IDLE = 0;
	
	
	//SINGLETON
	static GameLevelManager _instance;	
	/// <summary>
	/// Uses a scene instance if one exists; otherwise it creates a container object and adds the
	/// component to it.
	/// </summary>
	public static GameLevelManager Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(GameLevelManager)) as GameLevelManager;
				if(!_instance)
				{
					GameObject container = new GameObject();
					container.name = "GameLevelManagerContainer";
					_instance = container.AddComponent(typeof(GameLevelManager)) as GameLevelManager;
				}
			}
			return _instance;
		}
	}
	
	XmlDocument m_xmlLevel;
	int m_level;
	int m_experience;
	int m_balls;
	
	List<Zombie> m_zombies;
	float m_timeAcumZombies;
	int m_waveZombie;
	List<Survivior> m_survivors;
	float m_timeAcumSurvivors;
	
	int m_unitsGenerationZombies;
	float m_timeoutGenerationZombies;
	int m_unitsGenerationSurvivors;
	float m_timeoutGenerationSurvivors;
	
	GameLevelManager()
	{
		
	}
	
	public int Level
	{
		get{ return m_level; }
	}
	
	public int Experience
	{
		get{ return m_experience; }
	}
	
	public int Balls
	{
		get{ return m_balls; }
		set { m_balls = value; }
	}
	
	public List<Zombie> Zombies
	{
		get{ return m_zombies; }
	}
	
	public List<Survivior> Survivors
	{
		get{ return m_survivors; }
	}
	
	public int UnitsGenerationZombies
	{
		get{ return m_unitsGenerationZombies; }
	}
	
	public int UnitsGenerationSurvivors
	{
		get{ return m_unitsGenerationSurvivors; }
	}
	
	/// <summary>
	/// Later calls are ignored once a document is loaded. The level, experience and balls
	/// attributes are read from the document's first child node, so the level element must come
	/// first.
	/// </summary>
	public void Init(TextAsset levelData)
	{
		if (m_xmlLevel == null)
		{
			m_xmlLevel = new XmlDocument();	
			m_xmlLevel.LoadXml(levelData.text);
			
			m_level = int.Parse(m_xmlLevel.FirstChild.Attributes["level"].Value);
			m_experience = int.Parse(m_xmlLevel.FirstChild.Attributes["experience"].Value);
			m_balls = int.Parse(m_xmlLevel.FirstChild.Attributes["balls"].Value);		
			
			if (Global.GameMode == Global.GAME_MODE_SURVIVAL)
			{
				LoadLevel();	
			}
			else
			{
				//ZOMBIES
				XmlNodeList zombies = m_xmlLevel.GetElementsByTagName("zombie");
				m_zombies = new List<Zombie>();
				foreach(XmlNode node in zombies)
				{
					m_zombies.Add(new Zombie(node));
				}
				
				//SURVIVIORS
				XmlNodeList survivors = m_xmlLevel.GetElementsByTagName("survivor");
				m_survivors = new List<Survivior>();
				foreach(XmlNode node in survivors)
				{
					m_survivors.Add(new Survivior(node));
				}	
			}
			
			ChangeState(STATE_IDLE);
		}
	}
	
	public void Destroy()
	{
		DestroyObject(_instance.gameObject);
		_instance = null;
	}
	
	/// <summary>
	/// Uses the levelzombie or levelsurvivor node at position Global.Level, or the last node if the
	/// level is beyond the list. Example: with 3 nodes and Global.Level 5, the third node is used.
	/// The units attribute is the number of spawns available, and the timeout attribute is the
	/// number of seconds between spawns.
	/// </summary>
	public void LoadLevel()
	{
		//ZOMBIES
		XmlNodeList zombies = m_xmlLevel.GetElementsByTagName("levelzombie");
		m_zombies = new List<Zombie>();
		int i = 0;
		foreach(XmlNode node in zombies)
		{
			if ((i == Global.Level) || ((i + 1) == zombies.Count))
			{
				m_unitsGenerationZombies = int.Parse(node.Attributes["units"].Value);
				m_timeoutGenerationZombies = float.Parse(node.Attributes["timeout"].Value, CultureInfo.InvariantCulture);
				XmlNodeList subZombies = node.ChildNodes;
				foreach(XmlNode subNode in subZombies)
				{
					m_zombies.Add(new Zombie(subNode));
				}
				break;
			}
			else
				i++;
		}
		
		//SURVIVIORS
		XmlNodeList survivors = m_xmlLevel.GetElementsByTagName("levelsurvivor");
		m_survivors = new List<Survivior>();
		i = 0;
		foreach(XmlNode node in survivors)
		{
			if ((i == Global.Level) || ((i + 1) == survivors.Count))
			{
				m_unitsGenerationSurvivors = int.Parse(node.Attributes["units"].Value);
				m_timeoutGenerationSurvivors = float.Parse(node.Attributes["timeout"].Value, CultureInfo.InvariantCulture);
				XmlNodeList subSurvivors = node.ChildNodes;
				foreach(XmlNode subNode in subSurvivors)
				{
					m_survivors.Add(new Survivior(subNode));
				}
				break;
			}
			else
				i++;
		}
	}
	
	public void DebugRender()
	{
	}
	
	/// <summary>
	/// The survivor clock runs only while survivor slots are free. A survivor is released when the
	/// clock passes its Timeout, or when enough zombie waves have spawned to reach its Wave. It is
	/// removed only if AddSurvivor succeeds, so a refused survivor is retried next frame, and i--
	/// keeps the next entry from being skipped.
	/// </summary>
	void UpdateNormalLevel()
	{
		
		if (WorldEngine.Instance.MyGameBoard.EnemyManager.FreePatternsSurvivors())
			m_timeAcumSurvivors += Time.deltaTime;
		
		for(int i = 0; i < m_survivors.Count; i++)
		{
			Survivior s = m_survivors[i];
			if ((m_timeAcumSurvivors > s.Timeout) || ((s.Wave != -1) && (s.Wave <= m_waveZombie)))
			{
				if (WorldEngine.Instance.MyGameBoard.EnemyManager.AddSurvivor(s.Type, s.ScareTime, s.Speed, s.Angle, s.Money))
				{
					m_survivors.RemoveAt(i);
					i--;
				}	
			}
		}
		
		if (WorldEngine.Instance.MyGameBoard.EnemyManager.FreePatterns())
			m_timeAcumZombies += Time.deltaTime;
		
		for(int i = 0; i < m_zombies.Count; i++)
		{
			Zombie z = m_zombies[i];
			// Zombies are also released when no patterns are active, with at most 5 patterns
			// active at once.
			if ((m_timeAcumZombies > z.Timeout) || (WorldEngine.Instance.MyGameBoard.EnemyManager.TotalPatternsActive() == 0))
			{
				if ((WorldEngine.Instance.MyGameBoard.EnemyManager.TotalPatternsActive() < 5) &&
				(WorldEngine.Instance.MyGameBoard.EnemyManager.AddPattern(z.Type, z.PatternType, z.Extra, z.Movement, z.Number, z.Distance, z.Life, z.Speed, z.Angle, z.Money)))
				{
					m_waveZombie++;
					m_zombies.RemoveAt(i);
					i--;
					// Setting the clock to this entry's Timeout makes later timeouts count from
					// it. Example: an entry due at 10s that is forced out at 4s moves the clock to
					// 10.
					m_timeAcumZombies = z.Timeout;
				}
			}
		}
	}
	
	/// <summary>
	/// Spawns a random entry from the pool each time the timeout passes, consuming one unit whether
	/// or not AddPattern succeeds. When units reach 0, the timer still resets, but nothing spawns.
	/// </summary>
	void UpdateSurvivalLevel()
	{
		if (WorldEngine.Instance.MyGameBoard.EnemyManager.FreePatterns())
		{
			m_timeAcumZombies += Time.deltaTime;
				
			if ((m_timeAcumZombies > m_timeoutGenerationZombies) || (WorldEngine.Instance.MyGameBoard.EnemyManager.TotalPatternsActive() == 0))
			{
				if (WorldEngine.Instance.MyGameBoard.EnemyManager.TotalPatternsActive() < 5)
				{
					m_timeAcumZombies = 0f;
									
					if (m_unitsGenerationZombies > 0)
					{
						m_unitsGenerationZombies--;
						Zombie z = m_zombies[Random.Range(0, m_zombies.Count)];
						WorldEngine.Instance.MyGameBoard.EnemyManager.AddPattern(z.Type, z.PatternType, z.Extra, z.Movement, z.Number, z.Distance, z.Life, z.Speed, z.Angle, z.Money);
						m_waveZombie++;
					}
				}
			}			
		}	

		if (WorldEngine.Instance.MyGameBoard.EnemyManager.FreePatternsSurvivors())
		{
			m_timeAcumSurvivors += Time.deltaTime;
			if (m_timeAcumSurvivors > m_timeoutGenerationSurvivors)
			{
				
				m_timeAcumSurvivors = 0f;
				
				if (m_unitsGenerationSurvivors > 0)
				{
					m_unitsGenerationSurvivors--;
					Survivior s = m_survivors[Random.Range(0, m_survivors.Count)];
					WorldEngine.Instance.MyGameBoard.EnemyManager.AddSurvivor(s.Type, s.ScareTime, s.Speed, s.Angle, s.Money);
				}
				
			}			
		}		
	}
	
	/// <summary>
	/// Hides the base Logic, runs it first, and then performs the per-frame spawning while the
	/// state is idle.
	/// </summary>
	public new void Logic()
	{
		base.Logic();
		
		switch(m_state)
		{
		case STATE_IDLE:
			if (Global.GameMode == Global.GAME_MODE_SURVIVAL)
			{
				UpdateSurvivalLevel();
			}
			else
			{
				UpdateNormalLevel();
			}
			break;			
		}
	}
}
