/// <summary>
/// Handler signature taking an event name plus any number of extra arguments.
/// </summary>
public delegate void BasicEventHandler (string _nameEvent, params object[] _list) ;
