/*
 * Keeps one lazily created registry of effect groups and pools the instances it plays so they can
 * be reused. GetInstance loads the asset or makes a new one, finds or makes a scene root, and
 * gives pooledEffects one list per entry in allEffects, so an integer effect id indexes both
 * lists. Each play call reuses a finished pooled instance or creates one from its group and adds
 * it to the pool; StopEffect stops instances by owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class EffectManager : ScriptableObject
{
	private static EffectManager ourInstance;

	public GameObject effectBase;

	/// <summary>
	/// Each PlayEffect call sets this to the instance it played, or null if nothing was played, so
	/// callers can read it right after the call.
	/// </summary>
	public Effect lastPlayedEffect;

	public List<EffectGroup> allEffects = new List<EffectGroup>();

	/// <summary>
	/// Pool list i belongs to allEffects[i]; it is not serialized, so Init rebuilds it instead of
	/// saving it into the asset.
	/// </summary>
	[System.NonSerialized]
	public List<List<Effect>> pooledEffects = new List<List<Effect>>();

	public static EffectManager GetInstance()
	{
		// The root and the pooled instances go with the scene they were made in, so the next scene starts afresh.
		if (ourInstance != null && ourInstance.effectBase == null)
		{
			// Clearing matters because Resources.Load may return this same asset object, and Init
			// appends one list per group to whatever is already here.
			ourInstance.pooledEffects.Clear();
			ourInstance = null;
		}
		if (ourInstance == null)
		{
			Init();
		}
		return ourInstance;
	}

	public static bool IsEffectManagerLoaded()
	{
		return ourInstance != null;
	}

	public static void Init()
	{
		if (ourInstance != null)
		{
			return;
		}
		// An asset named EffectManager in a Resources folder brings its configured groups; a fresh
		// instance starts with an empty group list.
		ourInstance = Resources.Load("EffectManager") as EffectManager;
		if (ourInstance == null)
		{
			ourInstance = CreateInstance<EffectManager>();
		}
		ourInstance.effectBase = GameObject.Find("EffectRoot");
		if (ourInstance.effectBase == null)
		{
			ourInstance.effectBase = new GameObject("EffectRoot");
		}
		if (ourInstance.allEffects == null)
		{
			ourInstance.allEffects = new List<EffectGroup>();
		}
		// Example: three groups give pools 0, 1 and 2.
		for (int i = 0; i < ourInstance.allEffects.Count; i++)
		{
			ourInstance.pooledEffects.Add(new List<Effect>());
		}
	}

	/// <summary>
	/// Linear search; returns the first matching index, or -1, which the int PlayEffect and
	/// StopEffect overloads treat as out of range.
	/// </summary>
	public int GetEffectId(string effectId)
	{
		for (int i = 0; i < allEffects.Count; i++)
		{
			if (allEffects[i].effectId == effectId)
			{
				return i;
			}
		}
		Debug.LogError(effectId + " does not exist in the effect list");
		return -1;
	}

	/// <summary>
	/// Returns the resolved index, or -1, not the result of the int overload.
	/// </summary>
	public int PlayEffect(Transform parent, string effectId)
	{
		lastPlayedEffect = null;
		for (int i = 0; i < allEffects.Count; i++)
		{
			if (allEffects[i].effectId == effectId)
			{
				PlayEffect(parent, i);
				return i;
			}
		}
		Debug.LogError(effectId + " does not exist in the effect list");
		return -1;
	}

	public bool PlayEffect(Transform parent, int effectId)
	{
		lastPlayedEffect = null;
		// Ids outside the pool range do nothing and leave lastPlayedEffect null.
		if (pooledEffects.Count > effectId && effectId >= 0 && pooledEffects[effectId] != null)
		{
			// A new instance is made only when no pooled one reports Done, so each pool grows to
			// the most instances of that effect playing at once.
			for (int i = 0; i < pooledEffects[effectId].Count; i++)
			{
				if (pooledEffects[effectId][i].Done())
				{
					pooledEffects[effectId][i].Play(parent);
					lastPlayedEffect = pooledEffects[effectId][i];
					return true;
				}
			}
			Effect effect = allEffects[effectId].CreateInstance(parent, this);
			if (effect != null)
			{
				Debug.LogError("Created Effect with name " + effect.name, effect.gameObject);
				effect.original = allEffects[effectId];
				effect.Play(parent);
				lastPlayedEffect = effect;
				pooledEffects[effectId].Add(effect);
			}
			else
			{
				Debug.LogError("Failed to load effect at " + effectId);
			}
		}
		return false;
	}

	/// <summary>
	/// Same lookup as the Transform overload, but plays at a position.
	/// </summary>
	public int PlayEffect(Vector3 parent, string effectId)
	{
		lastPlayedEffect = null;
		for (int i = 0; i < allEffects.Count; i++)
		{
			if (allEffects[i].effectId == effectId)
			{
				PlayEffect(parent, i);
				return i;
			}
		}
		Debug.LogError(effectId + " does not exist in the effect list");
		return -1;
	}

	public bool PlayEffect(Vector3 parent, int effectId)
	{
		lastPlayedEffect = null;
		if (pooledEffects.Count > effectId && effectId >= 0 && pooledEffects[effectId] != null)
		{
			for (int i = 0; i < pooledEffects[effectId].Count; i++)
			{
				if (pooledEffects[effectId][i].Done())
				{
					pooledEffects[effectId][i].Play(parent);
					lastPlayedEffect = pooledEffects[effectId][i];
					return true;
				}
			}
			// No parent is passed, since this instance is placed at a position rather than
			// attached.
			Effect effect = allEffects[effectId].CreateInstance(null, this);
			if (effect != null)
			{
				effect.original = allEffects[effectId];
				effect.Play(parent);
				lastPlayedEffect = effect;
				pooledEffects[effectId].Add(effect);
			}
			else
			{
				Debug.LogError("Failed to load effect at " + effectId);
			}
		}
		return false;
	}

	public void StopEffect(Transform parent, int effectId)
	{
		// Stops every pooled instance of this id that was played on the given transform. Ids
		// outside the pool range, including -1 from a failed lookup, do nothing.
		if (effectId < 0 || pooledEffects.Count <= effectId)
		{
			return;
		}
		for (int i = 0; i < pooledEffects[effectId].Count; i++)
		{
			if (pooledEffects[effectId][i].owner == parent)
			{
				pooledEffects[effectId][i].Stop();
			}
		}
	}

	/// <summary>
	/// The instance stays in its pool list, so it can be played again later.
	/// </summary>
	public void EffectDone(Effect playedEffect)
	{
		playedEffect.gameObject.SetActive(false);
	}
}
