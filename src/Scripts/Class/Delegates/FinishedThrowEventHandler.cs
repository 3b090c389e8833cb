/// <summary>
/// Handler signature taking an Enemy and a boolean _fallen flag.
/// </summary>
public delegate void FinishedThrowEventHandler (Enemy obj, bool _fallen) ;
