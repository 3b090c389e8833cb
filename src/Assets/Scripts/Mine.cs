/*
 * A mine that sits in the ground until a running enemy enters its trigger, then asks the
 * EnemyManager to blow up nearby enemies and removes itself. It exposes Actor's character, life,
 * state and destroy event through IUnit, and Logic moves it from idle through explode to null.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;

public class Mine : Actor, IUnit {

  GameObject IUnit.Character{
    get{
      return base.Character;
    }
    set{
      base.Character = value;
    }
  }

  int IUnit.Life{
    get{
      return base.Life;
    }
    set{
      base.Life = value;
    }
  }

  int IUnit.State{
    get{
      return base.State;
    }
    set{
      base.State = value;
    }
  }

  event DestroyFromListEventHandler IUnit.ObjectDestroyed{
    add{
      base.ObjectDestroyed += value;
    }
    remove{
      base.ObjectDestroyed -= value;
    }
  }

  public const string NAME_MINE = "mine";

  public const int DAMAGE = 100;
  public const int TIMEOUT = 5;
  public const int RANGE = 10;

  public const int STATE_IDLE = 0;
  public const int STATE_EXPLODE = 1;
  public const int STATE_NULL = -1;

  private float m_range;
  private float m_damage;
  private float m_timeout;

  private float m_initialAngle;

  public Mine(){}

  public float Range{
    get{
      return m_range;
    }
    set{
      m_range = value;
    }
  }

  public float Damage{
    get{
      return m_damage;
    }
    set{
      m_damage = value;
    }
  }

  public float Timeout{
    get{
      return m_timeout;
    }
    set{
      m_timeout = value;
    }
  }

  public float InitialAngle{
    get{
      return m_initialAngle;
    }
    set{
      m_initialAngle = value;
    }
  }

  /// <summary>
  /// Speed is truncated to int for InitMine, and the mine starts in STATE_IDLE.
  /// </summary>
  public void Initialization(string pname, int type, int life, float speed, Vector3 position){
    InitMine(pname, position.x, position.y, position.z, type, life, (int)speed, Vector3.zero, false, false);
    ChangeState(STATE_IDLE);
  }

  public override void Destroy(){
    base.Destroy();
  }

  public override void OnTriggerEnter(Collider other){
    base.OnTriggerEnter(other);

    // Only enemies in run or run-gameover state set it off; idle ones pass over it.
    if(m_nameObjectCollided == "enemy"){
      Enemy enemy = other.collider.gameObject.GetComponent<Enemy>();
      if(enemy.State == Enemy.STATE_RUN || enemy.State == Enemy.STATE_RUN_GAMEOVER){
        ChangeState(STATE_EXPLODE);
      }
    }
  }

  /// <summary>
  /// _damage is ignored; only position, range and intensity reach ApplyExplosion.
  /// </summary>
  public void ApplyDamage(Vector3 _position, int _damage, float _range, int _intensity){
    Debug.Log("Enemy::ApplyDamage::_position=" + _position.ToString());
    ApplyExplosion(_position, _range, _intensity);
  }

  public override void Logic(){
    base.Logic();
    switch(m_state){
      case STATE_IDLE:
        if(m_iterator == 1){
          WorldEngine.Instance.MyInterface.CreateMine(this);
        }
        break;
      case STATE_EXPLODE:
        // Damage and range are cast to int, so a range of 10.7 arrives as 10; the state then goes
        // straight to STATE_NULL, which destroys the mine.
        if(m_iterator == 1){
          WorldEngine.Instance.MyGameBoard.EnemyManager.ApplyExplosionMine(this.Character.transform.position, (int)m_damage, (int)m_range, 2000);
        }
        ChangeState(STATE_NULL);
        break;
      case STATE_NULL:
        if(m_iterator == 1){
          Destroy();
        }
        break;
    }
  }
}
