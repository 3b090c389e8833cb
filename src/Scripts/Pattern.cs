/*
 * Moves a formation of enemies toward the player. An invisible leader object follows one of four
 * movement schemes, and a list of follower objects is laid out behind it as a triangle or a grid.
 * Each Enemy registered with AddEnemy is tied to the follower at the same index. Logic drives the
 * pattern every frame through the StateManager states: run moves the formation until the leader
 * nears the player, quiet waits, frozen drifts the formation back after an ice hit, and null marks
 * it finished. Enemy throw and hit events feed back into these states, and StartPatterns and
 * KillPatterns let owners react when throws end or every enemy has died.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

public class Pattern : StateManager
{
    /// <summary>
    /// Pattern states stored in m_state; run advances the formation, frozen drifts it back, quiet
    /// waits for StartPattern, and null is set once the pattern is destroyed or all its enemies
    /// have died.
    /// </summary>
    public const int STATE_QUIET = 0;
    public const int STATE_RUN = 1;
    public const int STATE_FROZEN = 2;
    public const int STATE_NULL = -1;

    /// <summary>
    /// Formation layouts; triangle places up to 21 followers in rows of 1 to 6, square places them
    /// in rows of m_squareSize.
    /// </summary>
    public const int PATTERN_TRIANGLE = 0;
    public const int PATTERN_SQUARE = 1;

    /// <summary>
    /// Movement schemes chosen in UpdatePositions; every scheme except lineal splits its path into
    /// legs whose length comes from m_distanceLimitMovement.
    /// </summary>
    public const int MOVEMENT_LINEAL = 0;
    public const int MOVEMENT_INVADERS = 1;
    public const int MOVEMENT_ZIGZAG = 2;
    public const int MOVEMENT_THRILLER = 3;

    /// <summary>
    /// Dispatched through BasicController with the leader as its single argument each time a
    /// thriller pattern ends its first forward leg (leg 0).
    /// </summary>
    public const string EVENT_TRIGGER_PAUSE_FOR_MICHAEL = "EVENT_TRIGGER_PAUSE_FOR_MICHAEL";

    /// <summary>
    /// Invisible object whose position is the formation's anchor; followers are placed relative to
    /// it every update.
    /// </summary>
    GameObject m_leader;
    /// <summary>
    /// Spacing between neighbouring followers, both along the direction of travel and sideways.
    /// </summary>
    float m_distance;
    float m_speed;
    float m_initialAngle;
    float m_currentAngle;
    int m_initialNumber;
    /// <summary>
    /// Unit vector from the spawn position toward the player at construction time; it stays fixed
    /// afterwards, so forward legs keep heading where the player was at spawn.
    /// </summary>
    Vector3 m_direction;
    /// <summary>
    /// Placeholder objects that mark each slot of the formation; enemy i is moved to follower i
    /// while the pattern still controls them.
    /// </summary>
    List<GameObject> m_followers;
    /// <summary>
    /// Snapshot of the followers taken at construction, exposed through Elements.
    /// </summary>
    GameObject[] m_elements;
    /// <summary>
    /// Enemy slots filled in order by AddEnemy; an index matches the follower index, and unfilled
    /// slots stay null and are skipped by most loops.
    /// </summary>
    Enemy[] m_enemies;
    int m_enemiesCounter;
    int m_counterEnemiesInThrow;
    /// <summary>
    /// Set once the leader gets close to the player; after that the formation stops moving and
    /// enemies restart from their own positions instead of their follower slots.
    /// </summary>
    bool m_freeWill;
    /// <summary>
    /// Speed at which a frozen formation drifts back; starts at 5 on an ice hit and decays toward
    /// zero in Logic.
    /// </summary>
    float m_speedFrozen;
    /// <summary>
    /// Set when the pattern was stopped by StopPatternByMine; it suppresses the camera fix on hits
    /// and makes the pattern restart itself once all throws finish.
    /// </summary>
    bool m_isMine;
    int m_pattern;
    int m_movement;
    int m_money;
    int m_lifeUnits;
    int m_type;
    /// <summary>
    /// Comma-separated options from the constructor; a square pattern reads its size from the first
    /// entry, and the movement leg length follows after any pattern option.
    /// </summary>
    string[] m_extraParams;

    /// <summary>
    /// Current leg of the multi-leg movement schemes; its meaning depends on m_movement.
    /// </summary>
    int m_stateMovement;
    int m_iteratorMovement;
    float m_timeAcumMovement;
    /// <summary>
    /// True until the first sideways leg ends, so that first leg is half length and the formation
    /// weaves around its starting line instead of to one side of it.
    /// </summary>
    bool m_firstRunMovement;
    /// <summary>
    /// Ground distance covered in the current leg, summed frame by frame and cleared by
    /// ChangeStateMovement.
    /// </summary>
    float m_distanceDoneMovement;
    float m_distanceLimitMovement;
    bool m_reverse;
    /// <summary>
    /// Followers per row in the square layout; 3 unless the extra options give a nonzero value.
    /// </summary>
    int m_squareSize = 3;
    /// <summary>
    /// Builds the leader and followers, reads layout and movement options from _extra, places the
    /// formation once, and starts in the run state.
    /// </summary>
    public Pattern(Vector3 _position, float _speed, int _number, float _distance, int _pattern, string _extra, int _movement, int _money, float _initialAngle, float _life, int _type)
    {
        m_leader = new GameObject();
        m_distance = _distance;
        m_pattern = _pattern;
        m_movement = _movement;
        m_money = _money;
        // Life is turned into whole units of 100 with truncation, so 250 becomes 2 and anything
        // below 100 becomes 0.
        m_lifeUnits = (int)(_life / 100.0f);
        m_type = _type;

        m_reverse = false;
        // The leader is put at the player's height so that distances and the local bearing to the
        // player are not skewed by a height difference.
        Global.SetPosition(m_leader.transform, new Vector3(_position.x, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position.y, _position.z));
        // Direction is taken from the unmodified spawn position, so it also includes any height
        // difference between _position and the player before normalising.
        m_direction = WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position - _position;
        m_direction.Normalize();

        m_followers = new List<GameObject>();
        for(int i = 0; i < _number; i++)
        {
            GameObject follower = new GameObject();
            m_followers.Add(follower);
        }
        m_speed = _speed;
        m_initialNumber = _number;

        m_elements = new GameObject[_number];
        m_enemies = new Enemy[_number];
        for (int i = 0; i < _number; i++)
        {
            m_elements[i] = m_followers[i];
        }

        m_initialAngle = _initialAngle;
        m_currentAngle = m_initialAngle;

        // Example: a square with _extra "4,8" gives a square size of 4 and a leg length of 8; a
        // triangle with "8" gives a leg length of 8.
        m_extraParams = _extra.Split(new char[]{','});
        int _index = 0;
        switch(m_pattern)
        {
            case PATTERN_TRIANGLE:
                break;
            case PATTERN_SQUARE:
                // TryParse leaves 0 when the text is not an integer, so an unreadable or zero size
                // falls back to 3 below.
                int.TryParse(m_extraParams[0], out m_squareSize);
                // Moves the read position past the size entry so the movement option is taken from
                // the next entry.
                _index++;
                if (m_squareSize == 0)
                {
                    m_squareSize = 3;
                }
                break;
        }

        switch(m_movement)
        {
            case MOVEMENT_LINEAL:
                break;
            case MOVEMENT_INVADERS:
            case MOVEMENT_ZIGZAG:
            case MOVEMENT_THRILLER:
                if (_index < m_extraParams.Length)
                {
                    // Parsed with the invariant culture so a dot is always the decimal separator;
                    // text that is not a number makes float.Parse throw here.
                    m_distanceLimitMovement = float.Parse(m_extraParams[_index], CultureInfo.InvariantCulture);
                    _index++;
                }
                else
                {
                    // Used when no entry is left for the leg length.
                    m_distanceLimitMovement = 6.0f;
                }
                break;
        }

        // Lays out the followers before the first Logic tick; the movement counters are reset just
        // below, so any distance this call adds is discarded.
        UpdatePositions(m_speed);
        ChangeState(STATE_RUN);

        // Set after the initial placement so the first real sideways or zigzag leg uses half the
        // leg length.
        m_firstRunMovement = true;
        ChangeStateMovement(0);
    }

    public event StartPatternsEventHandler StartPatterns;

    public event KillPatternsEventHandler KillPatterns;

    public GameObject[] Elements
    {
        get
        {
            return m_elements;
        }
    }
    public GameObject Leader
    {
        get
        {
            return m_leader;
        }
    }
    public float InitialAngle
    {
        get{return m_initialAngle;}
    }
    public float CurrentAngle
    {
        get{return m_currentAngle;}
    }
    public float LifeUnits
    {
        get{return m_lifeUnits;}
    }
    public float Type
    {
        get{return m_type;}
    }

    /// <summary>
    /// Tears down the leader, every follower and every attached enemy, then sets the null state so
    /// Logic does nothing further.
    /// </summary>
    public void Destroy()
    {
        Debug.Log("DESTROYING PATTERN BEGIN");
        GameObject.DestroyObject(m_leader);
        m_leader = null;
        for(int i = 0; i < m_followers.Count; i++)
        {
            GameObject.DestroyObject(m_followers[i]);
        }
        m_followers.RemoveRange(0, m_followers.Count);
        for (int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            {
                m_enemies[i].Destroy();
                m_enemies[i] = null;
            }
        }
        ChangeState(STATE_NULL);
        Debug.Log("DESTROYING PATTERN END");
    }

    /// <summary>
    /// Fills the next free slot and subscribes to the enemy's throw and hit events; at most the
    /// constructor's count of enemies may be added, as a further call indexes past the array.
    /// </summary>
    public void AddEnemy(Enemy _enemy)
    {
        m_enemies[m_enemiesCounter] = _enemy;
        m_enemies[m_enemiesCounter].EnemyFinishedThrow += new FinishedThrowEventHandler( OnEnemyFinishedThrow );
        m_enemies[m_enemiesCounter].EnemyHit += new HitEventHandler( OnEnemyHit );
        m_enemiesCounter++;
    }
    /// <summary>
    /// Reports whether the given enemy occupies any slot of this pattern.
    /// </summary>
    public bool TestEnemy(Enemy _enemy)
    {
        for(int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] == _enemy)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Starts a new movement leg by clearing the iteration count, the leg time and the distance
    /// covered.
    /// </summary>
    private void ChangeStateMovement(int _newStateMovement)
    {
        m_stateMovement = _newStateMovement;
        m_iteratorMovement = 0;
        m_timeAcumMovement = 0.0f;
        m_distanceDoneMovement = 0.0f;
    }

    /// <summary>
    /// Moves the leader for one frame according to the state and movement scheme, then lays out the
    /// followers around the leader position taken before the move.
    /// </summary>
    private void UpdatePositions(float _speed)
    {
        Vector3 _prevPos = m_leader.transform.position;
        // The player's position in the leader's local space gives a bearing in degrees, with Atan2
        // of x over z.
        Vector3 _playerLocal = m_leader.transform.InverseTransformPoint(WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position);
        float _angle = Mathf.Atan2(_playerLocal.x, _playerLocal.z) * Mathf.Rad2Deg;
        // Bearing plus 90 degrees gives the sideways axis used for strafing legs and for spreading
        // followers across a row.
        Vector2 _normal = Global.AngleToNormal((_angle+90.0f) * Mathf.Deg2Rad);

        // Captured before the leader moves, so the followers are placed around the leader's
        // position from the start of this frame.
        Vector3 _posCentral = m_leader.transform.position;

        switch(m_state)
        {
            case STATE_FROZEN:
                // Logic passes a negative speed while frozen, so the leader goes back along the
                // spawn direction, away from where the player was.
                Global.Translate(m_leader.transform, m_direction * _speed * Time.deltaTime);
                break;
            default:
                // Counts frames up to a cap of 100.
                if (m_iteratorMovement < 100) m_iteratorMovement++;
                switch (m_movement)
                {
                    case MOVEMENT_LINEAL:
                        Global.Translate(m_leader.transform, m_direction * _speed * Time.deltaTime);
                        break;
                    // Four legs: forward, sideways along the normal, forward, sideways against it.
                    // With a leg length of 6, the first sideways leg is 3 and later ones are 6, so
                    // the formation swings 3 either side of its start line.
                    case MOVEMENT_INVADERS:
                        m_timeAcumMovement += Time.deltaTime;
                        switch (m_stateMovement)
                        {
                            case 0:
                                Global.Translate(m_leader.transform, m_direction * _speed * Time.deltaTime);
                                // Each leg ends on the first frame whose total passes the limit,
                                // so a leg can overshoot by up to one frame's step.
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    ChangeStateMovement(1);
                                }
                                break;
                            case 1:
                                Vector3 _aux = new Vector3(_normal.x, 0.0f, _normal.y);
                                Global.Translate(m_leader.transform, _aux * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > (m_firstRunMovement?m_distanceLimitMovement/2:m_distanceLimitMovement))
                                {
                                    m_firstRunMovement = false;
                                    ChangeStateMovement(2);
                                }
                                break;
                            case 2:
                                Global.Translate(m_leader.transform, m_direction * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    ChangeStateMovement(3);
                                }
                                break;
                            case 3:
                                Vector3 _aux2 = new Vector3(-_normal.x, 0.0f, -_normal.y);
                                Global.Translate(m_leader.transform, _aux2 * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    ChangeStateMovement(0);
                                }
                                break;
                        }
                        break;
                    // Alternates between headings 30 degrees either side of the bearing to the
                    // player; the first leg is half length so the zigzag is centred on the
                    // starting line.
                    case MOVEMENT_ZIGZAG:
                        m_timeAcumMovement += Time.deltaTime;
                        switch (m_stateMovement)
                        {
                            case 0:
                                Vector2 _normalZig = Global.AngleToNormal((_angle+30.0f) * Mathf.Deg2Rad);
                                Vector3 _aux = new Vector3(_normalZig.x, 0.0f, _normalZig.y);
                                Global.Translate(m_leader.transform, _aux * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > (m_firstRunMovement ? m_distanceLimitMovement / 2 : m_distanceLimitMovement))
                                {
                                    m_firstRunMovement = false;
                                    ChangeStateMovement(1);
                                }
                                break;
                            case 1:
                                Vector2 _normalZag = Global.AngleToNormal((_angle - 30.0f) * Mathf.Deg2Rad);
                                Vector3 _aux2 = new Vector3(_normalZag.x, 0.0f, _normalZag.y);
                                Global.Translate(m_leader.transform, _aux2 * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    ChangeStateMovement(0);
                                }
                                break;
                        }
                        break;
                    // Forward legs cover two thirds of the leg length; after the first half-length
                    // sideways leg, each sideways leg picks its next leg at random.
                    case MOVEMENT_THRILLER:
                        m_timeAcumMovement += Time.deltaTime;
                        switch (m_stateMovement)
                        {
                            case 0:
                                Global.Translate(m_leader.transform, (m_reverse?-1.0f:1.0f) * m_direction * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > 2.0f * m_distanceLimitMovement / 3.0f)
                                {
                                    ChangeStateMovement(1);
                                    // Fires only when the first forward leg (leg 0) ends; leg 2
                                    // moves to leg 3 without an event.
                                    BasicController.Instance.DispatchBasicEvent(EVENT_TRIGGER_PAUSE_FOR_MICHAEL, new object[]{m_leader});
                                }
                                break;
                            case 1:
                                Vector3 _aux = new Vector3(_normal.x, 0.0f, _normal.y);
                                Global.Translate(m_leader.transform, _aux * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_firstRunMovement)
                                {
                                    if (m_distanceDoneMovement > m_distanceLimitMovement / 2)
                                    {
                                        m_firstRunMovement = false;
                                        ChangeStateMovement(2);
                                    }
                                }
                                else if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    // Range(0, 100) returns 0 to 99, so values 51 to 99 choose leg
                                    // 2, a 49 in 100 chance, and the rest choose leg 3, repeating
                                    // the sidestep in the other direction.
                                    if (UnityEngine.Random.Range(0, 100) > 50) ChangeStateMovement(2);
                                    else ChangeStateMovement(3);
                                }
                                break;
                            case 2:
                                Global.Translate(m_leader.transform, (m_reverse ? -1.0f : 1.0f) * m_direction * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > 2.0f * m_distanceLimitMovement / 3.0f)
                                {
                                    ChangeStateMovement(3);
                                }
                                break;
                            case 3:
                                Vector3 _aux2 = new Vector3(-_normal.x, 0.0f, -_normal.y);
                                Global.Translate(m_leader.transform, _aux2 * _speed * Time.deltaTime);
                                m_distanceDoneMovement += Global.DistanceAbsoluteXZ(_prevPos, m_leader.transform.position);
                                if (m_distanceDoneMovement > m_distanceLimitMovement)
                                {
                                    // Same 49 in 100 split: forward again through leg 0, which
                                    // fires the pause event, or sideways again through leg 1.
                                    if (UnityEngine.Random.Range(0, 100) > 50) ChangeStateMovement(0);
                                    else ChangeStateMovement(1);        
                                }
                                break;
                        }
                        break;
                }
                break;
        }
        switch(m_pattern)
        {
            case PATTERN_TRIANGLE:
                PatternTriangle(_posCentral, _normal);
                break;
            case PATTERN_SQUARE:
                PatternSquare(_posCentral, _normal);
                break;
        }
    }
    /// <summary>
    /// Lays followers in rows of m_squareSize behind the leader, one row every m_distance against
    /// the travel direction.
    /// </summary>
    public void PatternSquare(Vector3 _posCentral, Vector2 _normal)
    {
        int _lines = 0;
        for(int i = 0; i < m_followers.Count; i++)
        {
            GameObject obj = m_followers[i];
            Vector3 _refPos;
            _refPos = new Vector3();
            // A new row starts at each multiple of the row size except the first follower.
            if (i % m_squareSize == 0 && i != 0) _lines++;
            // Integer division centres odd rows: size 3 gives offsets -d, 0, +d; size 4 gives -2d,
            // -d, 0, +d, so even rows lean to the negative side. Example: size 3, distance 2,
            // follower 4 sits one row (2 units) back at offset 0.
            float _extraNormal = -(m_squareSize / 2) * m_distance;
            _extraNormal += (m_distance * (i % m_squareSize));
            _refPos = _posCentral - _lines * m_direction * m_distance;
            _refPos.x += _normal.x * _extraNormal;
            _refPos.z += _normal.y * _extraNormal;

            Global.SetPosition(obj.transform, _refPos);
        }
    }
    /// <summary>
    /// Lays followers in a triangle with rows of 1, 2, 3, 4, 5 and 6; row k sits k times m_distance
    /// behind the leader, and its members are spaced m_distance apart, centred on the travel line.
    /// </summary>
    public void PatternTriangle(Vector3 _posCentral, Vector2 _normal)
    {
        for(int i = 0; i < m_followers.Count; i++)
        {
            GameObject obj = m_followers[i];
            Vector3 _refPos;
            _refPos = new Vector3();
            // Followers past index 20 match no case and keep the zero vector, so they are placed
            // at the world origin.
            switch(i)
            {
                case 0:
                    _refPos = _posCentral;
                    break;
                case 1:
                    _refPos = _posCentral - m_direction * m_distance;
                    _refPos.x += _normal.x * (m_distance / 2.0f);
                    _refPos.z += _normal.y * (m_distance / 2.0f);
                    break;
                case 2:
                    _refPos = _posCentral - m_direction * m_distance;
                    _refPos.x -= _normal.x * (m_distance / 2.0f);
                    _refPos.z -= _normal.y * (m_distance / 2.0f);
                    break;
                case 3:
                    _refPos = _posCentral - m_direction * 2.0f * m_distance;
                    _refPos.x += _normal.x * m_distance;
                    _refPos.z += _normal.y * m_distance;
                    break;
                case 4:
                    _refPos = _posCentral - m_direction * 2.0f * m_distance;
                    break;
                case 5:
                    _refPos = _posCentral - m_direction * 2.0f * m_distance;
                    _refPos.x -= _normal.x * m_distance;
                    _refPos.z -= _normal.y * m_distance;
                    break;
                case 6:
                    _refPos = _posCentral - m_direction * 3.0f * m_distance;
                    _refPos.x += _normal.x * (3.0f * m_distance / 2.0f);
                    _refPos.z += _normal.y * (3.0f * m_distance / 2.0f);
                    break;
                case 7:
                    _refPos = _posCentral - m_direction * 3.0f * m_distance;
                    _refPos.x += _normal.x * (m_distance / 2.0f);
                    _refPos.z += _normal.y * (m_distance / 2.0f);
                    break;
                case 8:
                    _refPos = _posCentral - m_direction * 3.0f * m_distance;
                    _refPos.x -= _normal.x * (m_distance / 2.0f);
                    _refPos.z -= _normal.y * (m_distance / 2.0f);
                    break;
                case 9:
                    _refPos = _posCentral - m_direction * 3.0f * m_distance;
                    _refPos.x -= _normal.x * (3.0f * m_distance / 2.0f);
                    _refPos.z -= _normal.y * (3.0f * m_distance / 2.0f);
                    break;
                case 10:
                    _refPos = _posCentral - m_direction * 4.0f * m_distance;
                    _refPos.x += _normal.x * (2.0f * m_distance);
                    _refPos.z += _normal.y * (2.0f * m_distance);
                    break;
                case 11:
                    _refPos = _posCentral - m_direction * 4.0f * m_distance;
                    _refPos.x += _normal.x * (1.0f * m_distance);
                    _refPos.z += _normal.y * (1.0f * m_distance);
                    break;
                case 12:
                    _refPos = _posCentral - m_direction * 4.0f * m_distance;
                    break;
                case 13:
                    _refPos = _posCentral - m_direction * 4.0f * m_distance;
                    _refPos.x -= _normal.x * (1.0f * m_distance);
                    _refPos.z -= _normal.y * (1.0f * m_distance);
                    break;
                case 14:
                    _refPos = _posCentral - m_direction * 4.0f * m_distance;
                    _refPos.x -= _normal.x * (2.0f * m_distance);
                    _refPos.z -= _normal.y * (2.0f * m_distance);
                    break;
                case 15:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x += _normal.x * (5.0f * m_distance / 2.0f);
                    _refPos.z += _normal.y * (5.0f * m_distance / 2.0f);
                    break;
                case 16:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x += _normal.x * (3.0f * m_distance / 2.0f);
                    _refPos.z += _normal.y * (3.0f * m_distance / 2.0f);
                    break;
                case 17:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x += _normal.x * (1.0f * m_distance / 2.0f);
                    _refPos.z += _normal.y * (1.0f * m_distance / 2.0f);
                    break;
                case 18:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x -= _normal.x * (1.0f * m_distance / 2.0f);
                    _refPos.z -= _normal.y * (1.0f * m_distance / 2.0f);
                    break;
                case 19:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x -= _normal.x * (3.0f * m_distance / 2.0f);
                    _refPos.z -= _normal.y * (3.0f * m_distance / 2.0f);
                    break;
                case 20:
                    _refPos = _posCentral - m_direction * 5.0f * m_distance;
                    _refPos.x -= _normal.x * (5.0f * m_distance / 2.0f);
                    _refPos.z -= _normal.y * (5.0f * m_distance / 2.0f);
                    break;
            }

            Global.SetPosition(obj.transform, _refPos);
        }
    }

    /// <summary>
    /// Counts the enemies present, then, if the pattern is running or frozen, tells each enemy to
    /// stop following the formation; only a running pattern turns quiet, so a frozen one stays
    /// frozen.
    /// </summary>
    public void StopPattern()
    {
        m_counterEnemiesInThrow = 0;
        for (int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            {
                m_counterEnemiesInThrow++;
            }
        }
        if (m_state == STATE_RUN || m_state == STATE_FROZEN)
        {
            for (int i = 0; i < m_enemies.Length; i++)
            {
                if (m_enemies[i] != null)
                {
                    m_enemies[i].StopPattern(true);
                }
            }
            if (m_state == STATE_RUN)
                ChangeState(STATE_QUIET);
        }
    }
    /// <summary>
    /// The flag is set after stopping so that, once every throw has finished, OnEnemyFinishedThrow
    /// clears it and restarts the pattern.
    /// </summary>
    public void StopPatternByMine()
    {
        StopPattern();
        m_isMine = true;
    }

    /// <summary>
    /// True when no attached enemy is still rolling; empty slots are ignored, so a pattern with no
    /// enemies counts as finished.
    /// </summary>
    public bool HasFinished()
    {
        for (int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            if (m_enemies[i].IsRolling()) return false;
        }
        return true;
    }
    /// <summary>
    /// Handles the end of an enemy's throw while the pattern is quiet or frozen: once nothing
    /// rolls, owners are notified and the score is reported; once every attached enemy has died,
    /// the pattern ends.
    /// </summary>
    private void OnEnemyFinishedThrow(Enemy _enemy, bool _fallen)
    {
        if (m_state == STATE_QUIET || m_state == STATE_FROZEN)
        {
            if (HasFinished())
            {
                if (StartPatterns != null)
                {
                    StartPatterns();
                }
                WorldEngine.Instance.MyInterface.ReportFinalScore(m_initialNumber, m_money, m_initialAngle);
                if (m_isMine)
                {
                    m_isMine = false;
                    // Restarting goes through StartPattern, which only acts in the quiet state.
                    StartPattern(true);
                }
            }
            bool _allDestroyed = true;
            for (int i = 0; i < m_enemies.Length; i++)
            {
                if (m_enemies[i] != null)
                {
                    if (m_enemies[i].State != Enemy.STATE_DIE)
                    {
                        _allDestroyed = false;
                    }
                    else
                    {
                        // A new delegate with the same target and method compares equal, so this
                        // removes the subscription made in AddEnemy.
                        m_enemies[i].EnemyFinishedThrow -= new FinishedThrowEventHandler(OnEnemyFinishedThrow);
                        m_enemies[i].EnemyHit -= new HitEventHandler(OnEnemyHit);
                    }
                }
            }
            // Also true when no slot is filled. KillPatterns is raised without a null check, so it
            // needs a subscriber at this point.
            if (_allDestroyed)
            {
                ChangeState(STATE_NULL);
                KillPatterns(this);
            }
        }
    }
    /// <summary>
    /// Leaves the frozen state and sends every enemy that is not down back to running on its own;
    /// each slot is read without a null check, so all enemies must have been added.
    /// </summary>
    private void UnFrozen()
    {
        if (m_state == Pattern.STATE_FROZEN)
        {
            ChangeState(STATE_QUIET);
            for (int i = 0; i < m_enemies.Length; i++)
            {
                if (m_enemies[i].State != Enemy.STATE_DOWN)
                {
                    m_enemies[i].ChangeState(Enemy.STATE_RUN);
                    m_enemies[i].StopPattern(false);
                }
            }
        }
    }
    /// <summary>
    /// Reacts to a hit on any of its enemies according to the ball currently thrown; -1 means no
    /// ball is in flight and the hit is ignored.
    /// </summary>
    private void OnEnemyHit(Enemy _enemy)
    {
        if (WorldEngine.Instance.BallThrown == -1) return;
        if (!m_isMine)
        {
            WorldEngine.Instance.MyCamera.FixCamera(m_leader.transform.position);
        }
        switch (WorldEngine.Instance.BallThrown)
        {
            case BallManager.BALL_ICE:
                // The ball is cleared so the same ice throw freezes the formation once, and the
                // drift speed is reset to 5.
                WorldEngine.Instance.BallThrown = -1;
                m_speedFrozen = 5.0f;
                ChangeState(STATE_FROZEN);
                WorldEngine.Instance.MyGameBoard.MyBall.DestroyIce();
                break;
            case BallManager.BALL_GUIDED:
                WorldEngine.Instance.MyInterface.AddEnemyKnocked(m_money, m_initialAngle, _enemy.Life);
                UnFrozen();
                break;
            default:
                WorldEngine.Instance.MyInterface.AddEnemyKnocked(m_money, m_initialAngle, _enemy.Life);
                UnFrozen();
                break;
        }
    }

    /// <summary>
    /// Only a quiet pattern restarts: each enemy resumes from its follower slot, or from where it
    /// stands once the pattern has released it, and the pattern returns to running.
    /// </summary>
    public void StartPattern(bool _force)
    {
        if (m_state == STATE_QUIET)
        {
            for (int i = 0; i < m_enemies.Length; i++)
            {
                if (m_enemies[i] != null)
                {
                    if (!m_freeWill)
                    {
                        m_enemies[i].StartPattern(m_followers[i].transform.position, _force);
                    }
                    else
                    {
                        m_enemies[i].StartPattern(m_enemies[i].Character.transform.position, _force);
                    }
                }
            }
            ChangeState(STATE_RUN);
        }
    }
    /// <summary>
    /// Sets the pattern and every attached enemy to speed 10; later formation moves use the new
    /// speed too.
    /// </summary>
    public void MaxSpeedEnemies()
    {
        m_speed = 10.0f;
        for (int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            {
                m_enemies[i].Speed = m_speed;
            }
        }
    }

    /// <summary>
    /// Returns the Character of the enemy nearest the player by full 3D distance, or null when no
    /// slot is filled; the starting distance of a million stands for no match yet.
    /// </summary>
    public GameObject GetClosestEnemy()
    {
        float _dist = 1000000.0f;
        GameObject _ch = null;
        for(int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            {
                float _dAux = Vector3.Distance(m_enemies[i].transform.position, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position);
                if (_dAux < _dist)
                {
                    _dist = _dAux;
                    _ch = m_enemies[i].Character;
                }
            }
        }
        return _ch;
    }

    /// <summary>
    /// Returns the Character of the enemy nearest the given ground point within 2 units, ignoring
    /// height, or null when none is that close.
    /// </summary>
    public GameObject GetCloseEnemy(float _x, float _z)
    {
        float _dist = 2.0f;
        GameObject _ch = null;
        Vector3 _ref = new Vector3(_x, 0.0f, _z);
        for (int i = 0; i < m_enemies.Length; i++)
        {
            if (m_enemies[i] != null)
            {
                float _dAux = Global.DistanceXZ(m_enemies[i].transform.position, _ref);
                if (_dAux < _dist)
                {
                    _dist = _dAux;
                    _ch = m_enemies[i].Character;
                }
            }
        }
        return _ch;
    }

    /// <summary>
    /// Per-frame update; the base StateManager logic runs first, then the pattern acts on its
    /// current state.
    /// </summary>
    public override void Logic()
    {
        base.Logic();
        switch (m_state)
        {
            case STATE_QUIET:
                break;
            case STATE_FROZEN:
                m_timeAcum += Time.deltaTime;
                // This block runs only on ticks where m_iterator is 1 and sets it back to 0. For
                // the first 3 seconds the formation drifts back while its speed decays by a
                // thousandth per tick (5, 4.995, 4.990…); after that each enemy is frozen and can
                // be thrown.
                switch(m_iterator)
                {
                    case 1:
                        if (m_timeAcum < 3)
                        {
                            m_iterator = 0;
                            m_speedFrozen += (0.0f - m_speedFrozen) / 1000.0f;
                            UpdatePositions(-m_speedFrozen);
                            for (int i = 0; i < m_enemies.Length; i++)
                            {
                                if (m_enemies[i] != null)
                                {
                                    m_enemies[i].SetIceCube();
                                    // Enemies are snapped to their follower slots so they move
                                    // with the drifting formation.
                                    m_enemies[i].SetPosition(m_followers[i].transform.position);
                                }
                            }
                        }
                        else
                        {
                            for (int i = 0; i < m_enemies.Length; i++)
                            {
                                if (m_enemies[i] != null)
                                {
                                    m_enemies[i].Freeze();
                                    m_enemies[i].ActiveThrow = true;
                                }
                            }
                        }
                        break;
                }
                // After 14 seconds, and only while the camera is in player mode, the pattern
                // thaws. The state must be quiet first because StartPattern does nothing in any
                // other state.
                if (m_timeAcum > 14.0f && WorldEngine.Instance.MyCamera.Mode == CCamera.MODE_PLAYER)
                {
                    ChangeState(STATE_QUIET);
                    StartPattern(true);
                }
                break;
            case STATE_RUN:
                // Once released the formation no longer moves; the enemies chase their target
                // themselves.
                if (!m_freeWill)
                {
                    UpdatePositions(m_speed);
                    // The release distance scales with speed: at speed 3 the enemies are released
                    // when the leader comes within 6 units of the player on the ground plane.
                    if (Global.DistanceXZ(m_leader.transform.position, WorldEngine.Instance.MyGameBoard.MyPlayer.Character.transform.position) <= m_speed * 2.0f)
                    {
                        m_freeWill = true;
                        for (int i = 0; i < m_enemies.Length; i++)
                        {
                            if (m_enemies[i] != null)
                            {
                                m_enemies[i].Target = WorldEngine.Instance.MyGameBoard.MyPlayer.Character;
                            }
                        }
                    }
                }
                break;
            case STATE_NULL:
                break;
        }
    }
}
