/*
 * Handler signature taking a Vector2 position, matching SlotsHighscores.OnFingerMove.
 */
using UnityEngine ;

public delegate void FingerMoveEventHandler (Vector2 position) ;
