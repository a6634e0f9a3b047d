/*
 * One serializable row pairing an item name string with a float value, both readable and writable
 * through properties.
 */
using System;
using UnityEngine;

[System.Serializable]
public class GameItemsData
{
	[SerializeField]
	private string gameitem;
	[SerializeField]
	private float datavalue;
	
	public string Gameitem
	{
		get{ return this.gameitem; }
		set{ this.gameitem = value; }
	}
	
	public float Datavalue
	{
		get{ return this.datavalue; }
		set{ this.datavalue = value; }
	}
}
