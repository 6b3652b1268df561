using UnityEngine;
using System;

/// <summary>
/// Chapter 1 Specific data tracking
/// </summary>
public class Chapter1
{
	public const string CURRENT_STATE = "CURRENT_STATE";
	public const string CHAPTER_1_STATE = "CHAPTER_1_STATE";
	
	public const string TRUNK_CODE = "TRUNK_CODE";
	
	/// <summary>
	/// This is the state of the game in chapter1.
	/// </summary>
	public enum Chapter1State
	{
		IN_PORT				= 0,
		ELECTRICAL_STORM	= 1,
		ELECTRICAL_STORM_FISH = 2,
		PIRATE_ATTACK 		= 3	
	}
	
	/// <summary>
	/// Gets the current state.
	/// </summary>
	/// <value>
	/// The current state.
	/// </value>
	public static Chapter1State CurrentState
	{
		get
		{
			if ( GetChapterSceneState().hasKey( CURRENT_STATE ) )
			{
				// The stored value is an enum name written by the setter. An unknown name makes
				// Enum.Parse throw.
				return ( Chapter1State )( int )Enum.Parse ( typeof(Chapter1State), GetChapterSceneState().getValue( CURRENT_STATE ) );
			}
			
			// With no stored value, 0 is returned, which is IN_PORT.
			return 0;	
		}
		
		set
		{
			GetChapterSceneState().AddObject( CURRENT_STATE, value.ToString() );	
		}
	}
	
	/// <summary>
	/// Gets the chapter scene state.
	/// </summary>
	/// <returns>
	/// The chapter scene state.
	/// </returns>
	public static SceneState GetChapterSceneState()
	{
		return StateManager.Instance.GetScene( "CHAPTER1" );	
	}
	
	public static void SendMessage( Chapter.Message message, object param ){
		switch( message ){
		case Chapter.Message.AddedToInventory:
			// The cast assumes the param of AddedToInventory is the item name as a string.
			OnAddedToInventory( (string)param );
			break;
		}
	}
	
	private static void OnAddedToInventory( string name ){
		if(name == "in_Drill_YesBit"){
			// Show Look Closer on item selected
			if ( Bootloader.Instance.IsTablet() )
			{
				GestureStacker.Transition(GestureType.Look_Closer_Tablet);
			}
			else
			{				
				GestureStacker.Transition(GestureType.Look_Closer_Phone);
			}
		}
		
	}
}
