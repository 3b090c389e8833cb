/// <summary>
/// Handler signature taking no arguments and returning nothing, for parameterless notifications.
/// </summary>
public delegate void StartPatternsEventHandler () ;
