/*
 * Handler signature taking a single Enemy argument and returning nothing.
 */
using UnityEngine ;

public delegate void HitEventHandler (Enemy obj) ;
