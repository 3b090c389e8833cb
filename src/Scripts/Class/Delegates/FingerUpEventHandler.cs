/*
 * Handler signature taking a Vector2 position, matching SlotsHighscores.OnFingerUp.
 */
using UnityEngine ;

public delegate void FingerUpEventHandler (Vector2 position) ;
