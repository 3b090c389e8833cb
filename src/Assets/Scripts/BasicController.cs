/*
 * A scene-wide singleton that relays named events with arbitrary arguments to every BasicEvent
 * subscriber. It finds an existing instance or creates its own container object.
 */
using UnityEngine;

public class BasicController : StateManager 
{
	// Singleton
	private static BasicController _instance;
	private BasicController() {}

	// Event Handlers
	public event BasicEventHandler BasicEvent;
	
	public static BasicController Instance
    {
        get
        { 
			if(!_instance)
			{
				_instance = FindObjectOfType( typeof ( BasicController ) ) as BasicController;
				if(!_instance)
				{
					GameObject container = new GameObject();
					container.name = "BasicController";
					_instance = container.AddComponent( typeof ( BasicController ) ) as BasicController;
				}
			}

			return _instance;
        }
    }
	
	// Destroy
    public void Destroy()
	{
		GameObject.DestroyObject(_instance.gameObject);
		_instance = null;
	}
	
	// Event
	public void DispatchBasicEvent(string _nameEvent, params object[] _list)
	{
		// With no subscribers the dispatch does nothing; otherwise each subscriber gets the name
		// and the argument array unchanged.
		if(BasicEvent != null)
			BasicEvent(_nameEvent, _list);
	}
}
