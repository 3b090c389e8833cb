using UnityEngine;
using System.Collections.Generic;

// Maquina de estados base de los scripts (MonoBehaviour).
// ChangeState pone el estado y reinicia m_iterator y m_timeAcum; cada Logic cuenta m_iterator,
// asi el primer Logic tras un cambio ve m_iterator == 1.
// La pila de estados es para los menus: PushState guarda el estado actual, PopStateStack vuelve a el.
public class StateManager : MonoBehaviour
{
	protected int m_state;
	protected int m_iterator;
	protected float m_timeAcum;
	
	private Stack<int> m_stateStack = new Stack<int>();
	
	public int State
	{
		get
		{
			return m_state;
		}
		set
		{
			ChangeState(value);
		}
	}
	
	// Un cambio sin pila: el nuevo estado empieza sin estados guardados
	public virtual void ChangeState(int newState)
	{
		m_stateStack.Clear();
		SetState(newState);
	}
	
	public virtual void Logic()
	{
		m_iterator++;
	}
	
	// Guarda el estado actual y pasa al nuevo (sin llamar al ChangeState virtual)
	public void PushState(int newState)
	{
		m_stateStack.Push(m_state);
		SetState(newState);
	}
	
	public void ClearStack()
	{
		m_stateStack.Clear();
	}
	
	// Vuelve al estado guardado; false si no hay ninguno
	public virtual bool PopStateStack()
	{
		if(m_stateStack.Count == 0)
		{
			return false;
		}
		SetState(m_stateStack.Pop());
		return true;
	}
	
	private void SetState(int newState)
	{
		m_state = newState;
		m_iterator = 0;
		m_timeAcum = 0;
	}
}
