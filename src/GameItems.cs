/*
 * Unity asset storing GameItemsData rows along with sheet and worksheet names.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameItems : ScriptableObject
{	
	public GameItemsData[] dataArray;
	[HideInInspector]
	[SerializeField]
	public string SheetName = string.Empty;
	[HideInInspector]
	[SerializeField]
	public string WorksheetName = string.Empty;
	
	private void OnEnable()
	{
		// A null array becomes empty, so loops over dataArray see zero rows.
		if( dataArray == null )
		{
			dataArray = new GameItemsData[0];
		}
	}
}
