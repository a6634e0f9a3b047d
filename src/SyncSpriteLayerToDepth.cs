/*
 * Sets the sortingOrder of this object's SpriteRenderer and Renderer, also in edit mode. Carried
 * or manual-depth objects take manualDepth directly. Otherwise the order is a base of 6000 for
 * backgrounds or 32768 for the rest, minus the extra offset, the parent's depthBonus and a depth
 * term. In useLength and background modes that term comes from distance; in the default mode it
 * comes from local z. On enable the object registers with the nearest parent SortingLayerOrderer
 * and has it push depths before the object's first update.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class SyncSpriteLayerToDepth : MonoBehaviour
{
	public int addExtra;
	public int depthBonus;
	public bool useLength = false;
	public bool isBackground;

	public bool isCarried;
	public bool useManualDepth;
	public int manualDepth;

	/// <summary>
	/// When positive, sorting updates only every few frames; each wait is a random whole count from
	/// Delays/2 up to Delays, upper bound excluded.
	/// </summary>
	public int Delays;
	int delay;
	public float forceDistance = -1;

	SpriteRenderer sprite;
	Renderer renderer;

	bool hasInited = false;
	void Start()
	{
		Init();
	}

	void Init()
	{
		if(!hasInited)
		{
			sprite = GetComponent<SpriteRenderer>();
			renderer = GetComponent<Renderer>();

			if(sprite == null && renderer == null)
			{
				// With no renderer of either kind there is nothing to sort, so the component
				// switches itself off.
				enabled = false;
			}
			
			hasInited = true;
		}
	}

	public void AddToParent()
	{
		SortingLayerOrderer parent = GetComponentInParent<SortingLayerOrderer>();
		if(parent != null)
		{
			parent.AddSync(this);
		}
	}

	public void RemoveFromParent()
	{
		SortingLayerOrderer parent = GetComponentInParent<SortingLayerOrderer>();
		if(parent != null)
		{
			parent.RemoveSync(this);
		}
	}

	void OnEnable()
	{
		Init();
		AddToParent();
		
		SortingLayerOrderer parent = GetComponentInParent<SortingLayerOrderer>();
		if(parent != null)
		{
			// The parent pushes depthBonus values first, so the order computed just below already
			// includes the parent's depth.
			parent.ForeUpdate();
		}

		InternalUpdate();
	}

	void Update()
	{
		InternalUpdate();
	}

	public void InternalUpdate()
	{
		if (Delays > 0)
		{
			delay--;
			if (delay <= 0)
			{
				delay = UnityEngine.Random.Range(Delays / 2, Delays);
			}
			else
			{
				return;
			}
		}

		if (isCarried || useManualDepth)
		{
			if (sprite != null)
			{
				sprite.sortingOrder = manualDepth;
			}
			if (renderer != null)
			{
				renderer.sortingOrder = manualDepth;
			}
			return;
		}

		if (isBackground)
		{
			if (sprite != null)
			{
				// Example: addExtra 0, depthBonus 120, depth 2.1 gives 6000 - 120 - 2 = 5878.
				sprite.sortingOrder = 6000 - (addExtra + depthBonus) - (int)GetDepth();
			}
			if (renderer != null)
			{
				renderer.sortingOrder = 6000 - (addExtra + depthBonus) - (int)GetDepth();
			}
		}
		else if (useLength)
		{
			if (sprite != null)
			{
				sprite.sortingOrder = 32768 - (addExtra + depthBonus) - (int)GetDepth();
			}
			if (renderer != null)
			{
				renderer.sortingOrder = 32768 - (addExtra + depthBonus) - (int)GetDepth();
			}
		}
		else
		{
			if (sprite != null)
			{
				// Adding 0.1 before truncation keeps z values just under a whole number from
				// dropping a step, e.g. z 3.95 gives 4.
				sprite.sortingOrder = 32768 - (GetExtra() + depthBonus) - (int)(transform.localPosition.z + 0.1f);
			}
			if (renderer != null)
			{
				renderer.sortingOrder = 32768 - (GetExtra() + depthBonus) - (int)(transform.localPosition.z + 0.1f);
			}
		}
	}

	int GetExtra()
	{
		// The test holds when addExtra is negative and the whole subtraction is zero or less; the
		// negative extra is then dropped so the order does not rise above 32768.
		if (32768 <= 32768 - (addExtra + depthBonus) - (int)(transform.localPosition.z + 0.1f) && addExtra < 0)
		{
			return 0;
		}
		return addExtra;
	}

	/// <summary>
	/// Mirrors the formulas in InternalUpdate but uses addExtra as given rather than GetExtra; the
	/// parent uses it to give carried sprites their normal order.
	/// </summary>
	public int GetIntendedDepth()
	{
		if (isBackground)
		{
			return 6000 - (addExtra + depthBonus) - (int)GetDepth();
		}
		if (useLength)
		{
			return 32768 - (addExtra + depthBonus) - (int)GetDepth();
		}
		return 32768 - (addExtra + depthBonus) - (int)(transform.localPosition.z + 0.1f);
	}

	float GetDepth()
	{
		if (forceDistance >= 0)
		{
			return forceDistance;
		}

		// forceDistance, when non-negative, overrides the positional distance.
		return transform.position.GetVector2Y().magnitude + 0.1f;
	}
}
