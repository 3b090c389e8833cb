/// <summary>
/// Handler signature taking one Pattern argument and returning nothing.
/// </summary>
public delegate void KillPatternsEventHandler (Pattern pattern) ;
