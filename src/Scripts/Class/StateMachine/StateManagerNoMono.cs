// La misma maquina de estados que StateManager, como clase normal (se crea con new).
public class StateManagerNoMono
{
	protected int m_state;
	protected int m_iterator;
	protected float m_timeAcum;
	
	public int State
	{
		get
		{
			return m_state;
		}
	}
	
	public virtual void ChangeState(int newState)
	{
		m_state = newState;
		m_iterator = 0;
		m_timeAcum = 0;
	}
	
	public virtual void Logic()
	{
		m_iterator++;
	}
}
