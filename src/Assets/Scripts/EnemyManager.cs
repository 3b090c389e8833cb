/*
 * Spawns and tracks zombie patterns, their enemies, survivors and mines on a circular board, and
 * steps them through a small state machine each tick. Zombies and survivors each take a start
 * direction from their own pool of eight fixed angles. A direction leaves its pool when a pattern
 * or survivor takes it, and goes back when that pattern is killed or that survivor is destroyed,
 * so at most eight of each are active at once. Spawned units report back through their destroy and
 * pattern events, and those handlers prune the lists here. Logic updates every unit in every
 * state, but only STATE_IDLE runs the level manager and checks for the end of a level;
 * StopPatterns, StartPatterns and GameOver switch between the states.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

public class EnemyManager : StateManagerNoMono{

  /// <summary>
  /// State values passed to ChangeState and read back as m_state in Logic.
  /// </summary>
  public const int STATE_IDLE  = 0;
  public const int STATE_BALL  = 1;
  public const int STATE_CHECK_PRIZES = 2;
  public const int STATE_GAMEOVER = 3;
  public const int STATE_NEXT_SURVIVAL = 4;

  /// <summary>
  /// Ring levels for CreateMines; each level also places every mine of the levels below it, so
  /// RING_SECOND_8_MINES yields 16 mines.
  /// </summary>
  public const int RING_NO_MINES = 0;
  public const int RING_FIRST_4_MINES = 1;
  public const int RING_FIRST_8_MINES = 2;
  public const int RING_SECOND_4_MINES = 3;
  public const int RING_SECOND_8_MINES = 4;

  /// <summary>
  /// Active patterns; each holds one zombie direction taken from m_anglesZombies, and
  /// OnKillPatterns finds a pattern by that angle.
  /// </summary>
  private List<Pattern> m_patterns; // 1)
  /// <summary>
  /// Every enemy spawned by AddEnemy across all patterns, kept here so explosions and the per-tick
  /// Logic can reach them directly.
  /// </summary>
  private List<Enemy> m_enemies; // 2)
  private List<Survivor> m_survivors; // 3)
  private List<Mine> m_mines; // 4)

  private List<float> m_anglesZombies;  // se utiliza para backup de los angulos posibles de zombies
  private List<float> m_anglesSurvivors; // se utiliza para backup de los angulos posibles de survivors

  /// <summary>
  /// Direction, in radians, most recently taken by GetInitialPositionZombie; AddPattern reads it
  /// right after that call to give the new pattern its angle.
  /// </summary>
  private float m_initialAngleZombie;
  /// <summary>
  /// Same role for survivors: AddSurvivor reads it right after GetInitialPositionSurvivor.
  /// </summary>
  private float m_initialAngleSurvivor;

  /// <summary>
  /// Set each idle tick by GetClosestAngleEnemy; -1 when no pattern has an enemy to measure.
  /// </summary>
  private float m_closestAngleEnemies;

  /// <summary>
  /// Force flag from the last move into STATE_CHECK_PRIZES, handed to every pattern's StartPattern
  /// when that state ends.
  /// </summary>
  private bool m_force;

  public EnemyManager(){
    m_enemies = new List<Enemy>();
    m_survivors = new List<Survivor>();
    m_mines = new List<Mine>();

    m_patterns = new List<Pattern>();

    m_anglesZombies = new List<float>();
    m_anglesSurvivors = new List<float>();

    float angle = (45 * 0) * Mathf.Deg2Rad;
    // The bound sits half a step below 360°, so the loop yields exactly eight zombie directions,
    // 0° to 315° in 45° steps, and float drift cannot add a ninth at 360°.
    for(; angle < Mathf.PI * 2.0f - Mathf.PI / 8.0f; angle += 45 * Mathf.Deg2Rad){
      m_anglesZombies.Add(angle);
    }

    // Survivor directions sit halfway between the zombie ones: 22.5°, 67.5° … 337.5°, again eight
    // entries.
    angle = ((45 * 0) + 22.5f) * Mathf.Deg2Rad;
    for(; angle < Mathf.PI * 2.0f; angle += 45 * Mathf.Deg2Rad){
      m_anglesSurvivors.Add(angle);
    }

    // RING_NO_MINES passes none of the ring checks, so no mines are placed at start.
    CreateMines(RING_NO_MINES);

    ChangeState(STATE_IDLE);
  }

  public List<Pattern> Patterns{
    get{
      return m_patterns;
    }
  }

  public List<Survivor> Survivors{
    get{
      return m_survivors;
    }
  }

  public float ClosestAngleEnemies{
    get{
      return m_closestAngleEnemies;
    }
  }

  /// <summary>
  /// Destroys patterns and survivors and nulls both lists; enemies and mines are not walked here,
  /// and any later call that reads m_patterns or m_survivors would meet a null list, so this must
  /// be the last call on the manager.
  /// </summary>
  public void Destroy(){
    Debug.Log("EnemyManager::Destroy::DESTROY BEGIN");

    for(int i = 0; i < m_patterns.Count; i++){
      m_patterns[i].Destroy();
    }
    m_patterns = null;

    for(int i = 0; i < m_survivors.Count; i++){
      m_survivors[i].Destroy();
    }
    m_survivors = null;

    Debug.Log("EnemyManager::Destroy::DESTROY END");
  }

  /// <summary>
  /// Picks a free zombie direction, removes it from the pool and returns the point 50 units out
  /// along it at floor height. _type is not used. The pool must not be empty.
  /// </summary>
  public Vector3 GetInitialPositionZombie(int _type, float _angle){
    int random = UnityEngine.Random.Range(0, m_anglesZombies.Count); //random

    // -1 means no requested direction. Otherwise the nearest pool slot wins by wrapped difference:
    // a request of 350° is 350° from slot 0°, wrapped to 10°, so 0° beats 315° (35° away).
    if(_angle != -1.0f){ // direccion de movimiento desde un prize/ball
      float _fangle = _angle * Mathf.Deg2Rad;
      float mindif = 10000.0f;
      int id1 = -1;
      for(int i = 0; i < m_anglesZombies.Count; i++){
        float dif = Mathf.Abs(_fangle - m_anglesZombies[i]);
        dif = Mathf.Min(dif, Mathf.PI * 2.0f - dif);
        if(dif < mindif){
          mindif = dif;
          id1 = i;
        }
      }
      random = id1;
    }
    else if(UnityEngine.Random.Range(0, 100) > 50 && m_survivors.Count > 0){ // direccion de movimiento en busqueda del survivor mas proximo
      float mindif = 10000.0f;
      int id1 = -1;
      for(int s = 0; s < m_survivors.Count; s++){
        Survivor survivor = m_survivors[s];
        for(int i = 0; i < m_anglesZombies.Count; i++){
          float dif = Mathf.Abs(survivor.InitialAngle - m_anglesZombies[i]);
          if(dif < mindif){
            mindif = dif;
            id1 = i;
          }
        }
        random = id1;
      }
    }

    m_initialAngleZombie = m_anglesZombies[random];
    m_anglesZombies.RemoveAt(random);

    // Sin for x and cos for z put 0° on +z and 90° on +x; e.g. 90° gives (50, y, 0).
    float posx = 50.0f * Mathf.Sin(m_initialAngleZombie);
    float posz = 50.0f * Mathf.Cos(m_initialAngleZombie);

    return new Vector3(posx, WorldEngine.Instance.MyGameBoard.Floor.transform.position.y, posz);
  }

  /// <summary>
  /// -1 means use the default of 100; any other value is returned unchanged, and every type gets
  /// the same default.
  /// </summary>
  public int GetInitialLife(int _type, int _life){
    switch(_type){
      case 0:return _life == -1 ? 100 : _life;
      case 1:return _life == -1 ? 100 : _life;
      case 2:return _life == -1 ? 100 : _life;
      case 3:return _life == -1 ? 100 : _life;
      case 4:return _life == -1 ? 100 : _life;
      case 5:return _life == -1 ? 100 : _life;
      case 6:return _life == -1 ? 100 : _life;
      case 7:return _life == -1 ? 100 : _life;
      case 8:return _life == -1 ? 100 : _life;
      case 9:return _life == -1 ? 100 : _life;
      default:return _life == -1 ? 100 : _life;
    }
  }

  /// <summary>
  /// -1 means use the default speed of 1; any other value passes through, for every type alike.
  /// </summary>
  public float GetInitialSpeed(int _type, float _speed){
    switch(_type){
      case 0:return _speed == -1.0f ? 1.0f : _speed;
      case 1:return _speed == -1.0f ? 1.0f : _speed;
      case 2:return _speed == -1.0f ? 1.0f : _speed;
      case 3:return _speed == -1.0f ? 1.0f : _speed;
      case 4:return _speed == -1.0f ? 1.0f : _speed;
      case 5:return _speed == -1.0f ? 1.0f : _speed;
      case 6:return _speed == -1.0f ? 1.0f : _speed;
      case 7:return _speed == -1.0f ? 1.0f : _speed;
      case 8:return _speed == -1.0f ? 1.0f : _speed;
      case 9:return _speed == -1.0f ? 1.0f : _speed;
      default:return _speed == -1.0f ? 1.0f : _speed;
    }
  }

  /// <summary>
  /// True while a zombie direction is free, that is while fewer than eight patterns hold one.
  /// </summary>
  public bool FreePatterns(){
    return (m_anglesZombies.Count > 0);
  }

  public int TotalPatternsActive(){
    return m_patterns.Count;
  }

  /// <summary>
  /// Returns false without spawning when no zombie direction is free; otherwise builds a pattern on
  /// a direction and spawns one enemy per pattern element.
  /// </summary>
  public bool AddPattern(int _type, int _pattern, string _extra, int _movement, int _number, float _distance, int _life, float _speed, float _angle, int _money){
    if(m_anglesZombies.Count == 0){
      return false;
    }

      int life = GetInitialLife(_type, _life);
      float speed = GetInitialSpeed(_type, _speed);

      // With no balls left, every enemy of the new pattern starts at speed 10.
      if(BallManager.Instance.TotalBallsAvailable() == 0){
        speed = 10.0f;
      }
      
      // Must run before the Pattern is built, because it sets m_initialAngleZombie, which the
      // constructor receives.
      Vector3 initialposition = GetInitialPositionZombie(_type, _angle);
      Pattern pattern = new Pattern(initialposition, speed, _number, _distance, _pattern, _extra, _movement, _money, m_initialAngleZombie, life, _type);
      m_patterns.Add(pattern);
      // The manager reacts to the pattern's start and kill events; OnKillPatterns detaches these
      // same handlers.
      pattern.StartPatterns += new StartPatternsEventHandler(OnStartPatterns);
      pattern.KillPatterns += new KillPatternsEventHandler(OnKillPatterns);

      // At -1 every element spawns as _type. For a Michael pattern element 0 is a Michael with
      // 1000 life, elements 1 to 14 get types 0 to 13, and after 14 the counter wraps 15 to 0 to
      // 1, so element 15 is type 0 again and the cycle repeats with the pattern's life.
      int specialmode = -1;

      if(_type == Enemy.TYPE_ENEMY_MICHAEL){
        specialmode = 0;
      }

      for(int i = 0; i < pattern.Elements.Length; i ++){
        GameObject go = pattern.Elements[i];

        Enemy enemy;
        if(specialmode >= 0){
          if(specialmode == 0){
            enemy = AddEnemy(Enemy.TYPE_ENEMY_MICHAEL, 1000, speed, go.transform.position, go, _money);
          }
          else{
            enemy = AddEnemy(specialmode - 1, life, speed, go.transform.position, go, _money);
          }
          specialmode ++;
          specialmode %= 15;
          if(specialmode == 0){
            specialmode = 1;
          }
        }
        else{
          enemy = AddEnemy(_type, life, speed, go.transform.position, go, _money);
        }
        pattern.AddEnemy(enemy);
      }
      return true;
  }

  /// <summary>
  /// Instantiates the prefab at index _type of mainEnemies (every branch does the same), then
  /// Initialization places it at _position; the pattern element it follows becomes its Target, and
  /// it stays in m_enemies until its destroy event.
  /// </summary>
  public Enemy AddEnemy(int _type, int _life, float _speed, Vector3 _position, GameObject _target, int _money){
    GameObject go;
    
    switch(_type){
      case 0:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 1:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 2:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 3:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 4:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 5:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 6:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 7:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 8:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 9:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      default:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainEnemies[_type], new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
    }

    Enemy enemy = go.GetComponent<Enemy>();
    enemy.Initialization("enemy", _type, _life, _speed, _position, _money);
    enemy.Target = _target;
    enemy.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyEnemy);
    m_enemies.Add(enemy);

    return enemy;
  }

  /// <summary>
  /// Removes every entry whose Character is obj; i-- re-checks the index the next entry shifted
  /// into.
  /// </summary>
  public void OnDestroyEnemy(GameObject obj){
    for(int i = 0; i < m_enemies.Count; i++){
      if(m_enemies[i].Character == obj){
        m_enemies.RemoveAt(i);
        i --;
      }
    }
  }

  public bool FreePatternsSurvivors(){
    return (m_anglesSurvivors.Count > 0);
  }

  /// <summary>
  /// Works like GetInitialPositionZombie but without the survivor-seeking branch; callers must
  /// check FreePatternsSurvivors first, since an empty pool leaves no index to take. Height comes
  /// from the player's transform, not the floor.
  /// </summary>
  public Vector3 GetInitialPositionSurvivor(int _type, float _angle){
    int random = UnityEngine.Random.Range(0, m_anglesSurvivors.Count);

    if(_angle != -1.0f){ // direccion de movimiento desde un prize/ball
      float _fangle = _angle * Mathf.Deg2Rad;

      float mindif = 10000.0f;
      int id1 = -1;
      for(int i = 0; i < m_anglesSurvivors.Count; i++){
        float dif = Mathf.Abs(_fangle - m_anglesSurvivors[i]);
        dif = Mathf.Min(dif, Mathf.PI * 2.0f - dif);
        if(dif < mindif){
          mindif = dif;
          id1 = i;
        }
      }
      random = id1;
    }

    m_initialAngleSurvivor = m_anglesSurvivors[random];
    m_anglesSurvivors.RemoveAt(random);

    float posx = 50.0f * Mathf.Sin(m_initialAngleSurvivor);
    float posz = 50.0f * Mathf.Cos(m_initialAngleSurvivor);

    return new Vector3(posx, WorldEngine.Instance.MyGameBoard.MyPlayer.transform.position.y, posz);
  }

  /// <summary>
  /// Always returns true. Spawns mainSurvivor for every type, takes a survivor direction and stores
  /// it in InitialAngle so OnDestroySurvivor can return it to the pool. A -1 speed becomes 1.
  /// </summary>
  public bool AddSurvivor(int _type, int _scaretime, float _speed, float _angle, int _money){
    GameObject go;
    
    switch(_type){
      case 0:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 1:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 2:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 3:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 4:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 5:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 6:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 7:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 8:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      case 9:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
      default:go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainSurvivor, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));break;
    }

    Vector3 position = GetInitialPositionSurvivor(_type, _angle);
    float speed = _speed == -1.0f ? 1.0f : _speed;
    Survivor survivor = go.GetComponent<Survivor>();
    survivor.Initialization("survivor", _type, _scaretime, speed, position, _money);
    survivor.InitialAngle = m_initialAngleSurvivor;
    survivor.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroySurvivor);
    m_survivors.Add(survivor);

    return true;
  }

  public void OnDestroySurvivor(GameObject obj){
    for(int i = 0; i < m_survivors.Count; i++){
      if(m_survivors[i].Character == obj){
        // Returning the direction lets a later AddSurvivor reuse it; it is appended, so pool order
        // no longer follows the angles.
        m_anglesSurvivors.Add(m_survivors[i].InitialAngle);
        m_survivors.RemoveAt(i);
        break;
      }
    }
  }

  public void EscapeAllSurvivors(){
    for(int i = 0; i < m_survivors.Count; i++){
      m_survivors[i].Escape();
    }
  }

  /// <summary>
  /// STATE_BALL keeps updating units but skips the level manager and end-of-level checks until
  /// StartPatterns moves on.
  /// </summary>
  public void StopPatterns(){
    ChangeState(STATE_BALL);

    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];
      pattern.StopPattern();
    }
  }

  /// <summary>
  /// Pattern event handler; without force it moves on only once every pattern has finished.
  /// </summary>
  public void OnStartPatterns(){
    StartPatterns(false);
  }

  /// <summary>
  /// Damages each enemy whose XZ distance to _position is under _range, whatever its state.
  /// </summary>
  public void ApplyExplosion(Vector3 _position, int _damage, float _range, int _intensity){
    for(int i = 0; i < m_enemies.Count; i ++){
      if(Global.DistanceXZ(m_enemies[i].Character.transform.position, _position) < _range){
        m_enemies[i].ApplyDamage(_position, _damage, _range, _intensity);
      }
    }
  }

  /// <summary>
  /// Pauses, through StopPatternByMine, each pattern that contains _enemy and is not already quiet.
  /// </summary>
  public void StopPatternEnemy(Enemy _enemy){
    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];
      if(pattern.TestEnemy(_enemy)){
        if(pattern.State != Pattern.STATE_QUIET){
          pattern.StopPatternByMine();
        }
      }
    }
  }

  /// <summary>
  /// Unlike ApplyExplosion, only enemies in run, run-gameover or idle state are hit, and each one's
  /// pattern is stopped before its damage is applied.
  /// </summary>
  public void ApplyExplosionMine(Vector3 _position, int _damage, float _range, int _intensity){
    for(int i = 0; i < m_enemies.Count; i ++){
      if(Global.DistanceXZ(m_enemies[i].Character.transform.position, _position) < _range){
        if(m_enemies[i].State == Enemy.STATE_RUN || m_enemies[i].State == Enemy.STATE_RUN_GAMEOVER || m_enemies[i].State == Enemy.STATE_IDLE){
          StopPatternEnemy(m_enemies[i]);
          m_enemies[i].ApplyDamage(_position, _damage, _range, _intensity);
        }
      }
    }
  }

  /// <summary>
  /// Moves to STATE_CHECK_PRIZES when every pattern reports HasFinished, or at once when _force is
  /// true; with no patterns the check also passes.
  /// </summary>
  public void StartPatterns(bool _force){

    bool allstarted = true;
    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];
      if(!pattern.HasFinished()){
        allstarted = false;
      }
    }

    if(allstarted == true || _force == true){
      m_force = _force;
      ChangeState(STATE_CHECK_PRIZES);
    }
  }

  /// <summary>
  /// Finds the pattern by its start direction, which one pattern alone holds, returns that
  /// direction to the zombie pool, detaches the handlers and destroys it.
  /// </summary>
  public void OnKillPatterns(Pattern _pattern){
    Debug.Log("EnemyManager::OnKillPatterns::A PATTERN HAS FINISHED!!!");

    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];

      if(m_patterns[i].InitialAngle == _pattern.InitialAngle){
        m_anglesZombies.Add(pattern.InitialAngle);

        m_patterns.RemoveAt(i);
        pattern.StartPatterns -= new StartPatternsEventHandler(OnStartPatterns);
        pattern.KillPatterns -= new KillPatternsEventHandler(OnKillPatterns);
        pattern.Destroy();
        Debug.Log("EnemyManager::OnKillPatterns::THE PATTERN ANGLE(" + pattern.InitialAngle + ") HAS BEEN KILLED");
        break;
      }
    }
  }

  /// <summary>
  /// True if any pattern started within 30° of _angle, in radians. The difference is not wrapped,
  /// so 350° and 0° count as 350° apart.
  /// </summary>
  public bool CheckPatternsClose(float _angle){
    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];

      if(Mathf.Abs(pattern.InitialAngle - _angle) <= (30.0f * Mathf.Deg2Rad)){
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Places a mine _radius out along _angle at y = -10 and tracks it in m_mines until its destroy
  /// event.
  /// </summary>
  private void CreateMine(float _angle, float _radius, float _range, float _damage, float _timeout){
    GameObject go = (GameObject)GameObject.Instantiate(WorldEngine.Instance.mainMine, new Vector3(-1, -1, -1), new Quaternion(0, 0, 0, 0));

    Vector3 initialpos = new Vector3(_radius * Mathf.Sin(_angle), -10, _radius * Mathf.Cos(_angle));
    Mine mine = go.GetComponent<Mine>();
    mine.Initialization("survivor", -1, -1, -1.0f, initialpos);
    mine.ObjectDestroyed += new DestroyFromListEventHandler(OnDestroyMine);
    mine.InitialAngle = _angle;
    mine.Range = _range;
    mine.Damage = _damage;
    mine.Timeout = _timeout;

    m_mines.Add(mine);
  }

  public void OnDestroyMine(GameObject obj){
    for(int i = 0; i < m_mines.Count; i++){
      if(m_mines[i].Character == obj){
        Debug.Log("EnemyManager::OnDestroyMine::MINE REMOVED");
        m_mines.RemoveAt(i);
        i --;
      }
    }
  }

  /// <summary>
  /// Reads directions from m_anglesZombies by index, so slots 0 to 7 mean 0° to 315° only while
  /// that pool still holds all eight in order, as right after construction. Even slots give 0°,
  /// 90°, 180° and 270°; the inner ring radius is 50/3 ≈ 16.7 and the outer 100/3 ≈ 33.3.
  /// </summary>
  public void CreateMines(int _ring){
    if(_ring >= RING_FIRST_4_MINES){// ring 1 : 4 mines
      CreateMine(m_anglesZombies[0], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[2], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[4], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[6], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
    }
    if(_ring >= RING_FIRST_8_MINES){
      CreateMine(m_anglesZombies[1], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[3], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[5], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[7], 50.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
    }
    if(_ring >= RING_SECOND_4_MINES){
      CreateMine(m_anglesZombies[0], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[2], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[4], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[6], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
    }
    if(_ring >= RING_SECOND_8_MINES){
      CreateMine(m_anglesZombies[1], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[3], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[5], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
      CreateMine(m_anglesZombies[7], 100.0f / 3.0f, Mine.RANGE, Mine.DAMAGE, Mine.TIMEOUT);
    }
  }

  public void MaxSpeedEnemies(){
    for(int i = 0; i < m_patterns.Count; i ++){
      Pattern pattern = m_patterns[i];
      pattern.MaxSpeedEnemies();
    }
  }

  public void GameOver(){
    EscapeAllSurvivors();
    ChangeState(STATE_GAMEOVER);
  }

  /// <summary>
  /// Among each pattern's closest enemy, finds the one nearest the player in XZ and records that
  /// pattern's current angle; stays -1 when none.
  /// </summary>
  private void GetClosestAngleEnemy(){
    float mindif = 100000.0f;
    m_closestAngleEnemies = -1.0f;
    for(int i = 0; i < m_patterns.Count; i++){
      GameObject enemy = m_patterns[i].GetClosestEnemy();
      if(enemy != null){
        float difcurrent = Global.DistanceAbsoluteXZ(enemy.transform.position, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position);
        if(difcurrent < mindif){
          mindif = difcurrent;
          m_closestAngleEnemies = m_patterns[i].CurrentAngle;;
        }
      }
    }
  }

  /// <summary>
  /// Returns (Type, LifeUnits) of the first pattern whose start direction is within 10° of where
  /// the player faces, or (0, 0) when none is.
  /// </summary>
  public Vector2 GetInfoEnemyFaced(){
    Vector2 result = new Vector2();

    for(int i = 0; i < m_patterns.Count; i++){
      float angle = m_patterns[i].InitialAngle * Mathf.Rad2Deg;
      float mydir = WorldEngine.Instance.MyGameBoard.MyPlayer.RotationAngle;
      // Wrapped difference in degrees: facing 355° against a pattern at 0° gives |355 − 180| =
      // 175, then 180 − 175 = 5, under 10, so it matches.
      float dif = 180.0f - Mathf.Abs(Mathf.Abs(mydir - angle) - 180.0f);
      if(dif < 10.0f){
        result.x = m_patterns[i].Type;
        result.y = m_patterns[i].LifeUnits;
        return result;
      }
    }

    return result;
  }

  /// <summary>
  /// Asks each pattern for its candidate near (_x, _z) and keeps the one with the smallest XZ
  /// distance; null when no pattern offers one.
  /// </summary>
  public GameObject GetCloseEnemy(float _x, float _z){
    GameObject enemyfound = null;
    float mindif = 100000.0f;
    for(int i = 0; i < m_patterns.Count; i++){
      GameObject enemy = m_patterns[i].GetCloseEnemy(_x, _z);

      if(enemy != null){
        float currentdif = Global.DistanceXZ(new Vector3(enemy.transform.position.x, 0, enemy.transform.position.z), new Vector3(_x, 0, _z));
        if(currentdif < mindif){
          mindif = currentdif;
          enemyfound = enemy;
        }
      }
    }
    return enemyfound;
  }

  /// <summary>
  /// STATE_IDLE does the full update; the other states keep units moving but do not run
  /// GameLevelManager.
  /// </summary>
  public override void Logic(){
    base.Logic();
    switch(m_state){
      case STATE_IDLE:
        GameLevelManager.Instance.Logic();

        for(int i = 0; i < m_patterns.Count; i ++){
          m_patterns[i].Logic();
        }

        for(int i = 0; i < m_enemies.Count; i ++){
          m_enemies[i].Logic();
        }

        for(int i = 0; i < m_survivors.Count; i ++){
          m_survivors[i].Logic();
        }

        for(int i = 0; i < m_mines.Count; i ++){
          m_mines[i].Logic();
        }

        // Runs after the units have moved, so ClosestAngleEnemies reflects this tick's positions.
        GetClosestAngleEnemy();

        // End checks run only while the camera follows the player. Survival moves on once the
        // level has nothing left to generate and no pattern or survivor remains; other modes call
        // VictoryX once the level's zombie and survivor lists are empty too.
        if(WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER){
          if(Global.GameMode == Global.GAME_MODE_SURVIVAL){
            if(GameLevelManager.Instance.UnitsGenerationZombies == 0 && 
               GameLevelManager.Instance.UnitsGenerationSurvivors == 0 &&
               m_patterns.Count == 0 &&
               m_survivors.Count == 0){
                ChangeState(STATE_NEXT_SURVIVAL);
            }
          }
          else{
            if(GameLevelManager.Instance.Zombies.Count == 0 &&
               GameLevelManager.Instance.Survivors.Count == 0 &&
               m_patterns.Count == 0 &&
               m_survivors.Count == 0){
              WorldEngine.Instance.MyGameBoard.MyPlayer.VictoryX();
            }
          }
        } 
        break;
      case STATE_BALL:
        for(int i = 0; i < m_patterns.Count; i ++){
          m_patterns[i].Logic();
        }

        for(int i = 0; i < m_enemies.Count; i ++){
          m_enemies[i].Logic();
        }

        for(int i = 0; i < m_survivors.Count; i ++){
          m_survivors[i].Logic();
        }

        for(int i = 0; i < m_mines.Count; i ++){
          m_mines[i].Logic();
        }
        break;
      case STATE_CHECK_PRIZES:
        // Waits while a prize slot is on screen; once it is gone, returns to idle and restarts
        // every pattern with the stored force flag.
        if(WorldEngine.Instance.MyInterface.SlotsPrize == null){
          ChangeState(STATE_IDLE);
          WorldEngine.Instance.MyCamera.FollowPlayer(false);

          for(int i = 0; i < m_patterns.Count; i ++){
            Pattern pattern = m_patterns[i];
            pattern.StartPattern(m_force);
          }
        }
        else{
          for(int i = 0; i < m_patterns.Count; i ++){
            m_patterns[i].Logic();
          }

          for(int i = 0; i < m_enemies.Count; i ++){
            m_enemies[i].Logic();
          }

          for(int i = 0; i < m_survivors.Count; i ++){
            m_survivors[i].Logic();
          }

          for(int i = 0; i < m_mines.Count; i ++){
            m_mines[i].Logic();
          }
        }

        break;
      case STATE_GAMEOVER:
        for(int i = 0; i < m_patterns.Count; i ++){
          m_patterns[i].Logic();
        }

        for(int i = 0; i < m_enemies.Count; i ++){
          m_enemies[i].Logic();
        }

        for(int i = 0; i < m_survivors.Count; i ++){
          m_survivors[i].Logic();
        }

        for(int i = 0; i < m_mines.Count; i ++){
          m_mines[i].Logic();
        }
        break;
      case STATE_NEXT_SURVIVAL:
        for(int i = 0; i < m_patterns.Count; i ++){
          m_patterns[i].Logic();
        }

        for(int i = 0; i < m_enemies.Count; i ++){
          m_enemies[i].Logic();
        }

        for(int i = 0; i < m_survivors.Count; i ++){
          m_survivors[i].Logic();
        }

        for(int i = 0; i < m_mines.Count; i ++){
          m_mines[i].Logic();
        }

        // After more than 2 seconds in this state the next survival level starts and the manager
        // goes back to idle.
        m_timeAcum += Time.deltaTime;
        if(m_timeAcum > 2.0f){
          WorldEngine.Instance.NextLevelSurvival();
          ChangeState(STATE_IDLE);
        }

        break;
    }
  }
}
