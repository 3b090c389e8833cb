/*
 * Handler signature taking a Vector2 position, matching SlotsHighscores.OnFingerDown.
 */
using UnityEngine ;

public delegate void FingerDownEventHandler (Vector2 position) ;
