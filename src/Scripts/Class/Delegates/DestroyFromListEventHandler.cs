/*
 * Handler signature receiving a GameObject; IUnit.ObjectDestroyed uses this type.
 */
using UnityEngine ;

public delegate void DestroyFromListEventHandler (GameObject obj) ;
