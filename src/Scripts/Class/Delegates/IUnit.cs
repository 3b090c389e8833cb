/*
 * Unit contract: a character GameObject, life and state values, a Logic step, and a destroyed
 * event.
 */
using UnityEngine ;

public interface IUnit
{
	event DestroyFromListEventHandler ObjectDestroyed ; // DELEGATE


	//
	// PROPIEDADES
	//
	GameObject Character
	{ get ; set ; }
	
	int Life
	{ get ; set ; }
	
	int State
	{ get ; set ; }



	// METODOS
	void Logic () ;
}
