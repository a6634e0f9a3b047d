/*
 * Drives the sorting of the SyncSpriteLayerToDepth components beneath this object. Each Update
 * computes a depth from the world position and hands it to each child as depthBonus, or a fixed
 * value from the child's forceDistance. While the object is carried, it also assigns manual
 * sorting orders. Children join and leave the list through AddSync and RemoveSync, and the list is
 * refilled from the hierarchy, inactive children included, whenever it is empty. Context-menu
 * actions add sync components to renderers or strip them all out.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class SortingLayerOrderer : MonoBehaviour
{
	public bool isCarried;
	List<SyncSpriteLayerToDepth> sprites = new List<SyncSpriteLayerToDepth>();

	public event Action CarriedUpdateEvent;

	// Use this for initialization
	void Start()
	{
		sprites.Clear();
		sprites.AddRange(GetComponentsInChildren<SyncSpriteLayerToDepth>(true));
	}

	void Reset()
	{
		SetupChildren();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Depth is the GetVector2Y magnitude scaled by 60 and truncated, e.g. 2.5 gives 150.
		int depth = (int)(transform.position.GetVector2Y().magnitude * 60);

		if (sprites.Count == 0)
		{
			sprites.AddRange(GetComponentsInChildren<SyncSpriteLayerToDepth>(true));
		}

		// The registered carry callback runs before any depths are assigned this frame.
		OnCarriedUpdateEvent();
		for (int i = 0; i < sprites.Count; i++)
		{
			if (sprites[i].forceDistance >= 0)
			{
				// A non-negative forceDistance replaces the positional depth, e.g. 1.5 gives 90.
				sprites[i].depthBonus = (int)(sprites[i].forceDistance * 60);
			}
			else
			{
				sprites[i].depthBonus = depth;
			}
			
			if (isCarried)
			{
				if (shouldIgnoreManualDepth)
				{
					// Ignoring manual depth gives each sprite the order its own formula would
					// produce.
					sprites[i].manualDepth = sprites[i].GetIntendedDepth();
				}
				else
				{
					// Each later sprite in the list gets one lower order, e.g. 100, 99, 98.
					sprites[i].manualDepth = manualDepth - i;
				}
			}
			
			if (sprites[i].transform.IsChildOf(transform))
			{
				sprites[i].isCarried = isCarried;
			}
			else
			{
				// A sprite reparented outside this object is dropped, and stepping i back keeps
				// the next entry from being skipped.
				sprites.RemoveAt(i--);
			}
		}
		// The ignore flag lasts for a single Update.
		shouldIgnoreManualDepth = false;
	}

	public void ForeUpdate()
	{
		int depth = (int)(transform.position.GetVector2Y().magnitude * 60);

		if (sprites.Count == 0)
		{
			sprites.AddRange(GetComponentsInChildren<SyncSpriteLayerToDepth>(true));
		}

		for (int i = 0; i < sprites.Count; i++)
		{
			if (sprites[i].forceDistance >= 0)
			{
				sprites[i].depthBonus = (int)(sprites[i].forceDistance * 60);
				// Only sprites with a forced distance refresh their sorting order immediately.
				sprites[i].InternalUpdate();
			}
			else
			{
				sprites[i].depthBonus = depth;
			}
		}
		// The list is emptied, so the next Update or ForeUpdate refills it from the children.
		sprites.Clear();
	}

	public void AddSync(SyncSpriteLayerToDepth syncer)
	{
		sprites.AddAbsent(syncer);
	}

	public void RemoveSync(SyncSpriteLayerToDepth syncer)
	{
		sprites.Remove(syncer);
	}

	public void SetIsCarried(bool value)
	{
		isCarried = value;
		for (int i = 0; i < sprites.Count; i++)
		{
			sprites[i].isCarried = isCarried;
		}
	}
	public bool GetIsCarried()
	{
		return isCarried;
	}

	int manualDepth;
	bool shouldIgnoreManualDepth;
	[ContextMenu("Enable manual depth")]
	public void UseManualDepth()
	{
		for (int i = 0; i < sprites.Count; i++)
		{
			sprites[i].useManualDepth = true;
		}
	}
 
	public void SetManualDepth(int depth)
	{
		manualDepth = depth;
	}

	public void IgnoreManualDepth(bool ignore)
	{
		shouldIgnoreManualDepth = ignore;
	}

	public void RegisterCarriedObject(System.Action carryUpdate)
	{
		// Assignment replaces any earlier callback instead of adding to it.
		CarriedUpdateEvent = carryUpdate;
	}

	protected virtual void OnCarriedUpdateEvent()
	{
		Action handler = CarriedUpdateEvent;
		if(handler != null)
		{
			handler();
		}
	}

	[ContextMenu("Setup Children")]
	public void SetupChildren()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; ++i)
		{
			SyncSpriteLayerToDepth sync = renderers[i].GetComponent<SyncSpriteLayerToDepth>();
			if(sync == null)
			{
				renderers[i].gameObject.AddComponent<SyncSpriteLayerToDepth>();
			}
		}

		SpriteRenderer[] spriteRenderers = GetComponentsInChildren<SpriteRenderer>();
		for(int i = 0; i < spriteRenderers.Length; ++i)
		{
			SyncSpriteLayerToDepth sync = spriteRenderers[i].GetComponent<SyncSpriteLayerToDepth>();
			if(sync == null)
			{
				spriteRenderers[i].gameObject.AddComponent<SyncSpriteLayerToDepth>();
			}
		}
	}
 
	[ContextMenu("Remove")]
	public void RemoveComponent()
	{
		// Includes inactive children; DestroyImmediate removes them at once, as edit-mode
		// context-menu actions need.
		SyncSpriteLayerToDepth[] syncs = GetComponentsInChildren<SyncSpriteLayerToDepth>(true);
		for(int i = 0; i < syncs.Length; ++i)
		{
			DestroyImmediate(syncs[i]);
		}
		DestroyImmediate(this);
	}
}
