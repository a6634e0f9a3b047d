/*
 * Plays and stops one named effect on this object's transform, resolving the name to a pool index
 * once at Start.
 */
using UnityEngine;

public class EffectPoint : MonoBehaviour
{
	public string effectId;

	private int effectIntId = -1;

	private void Start()
	{
		effectIntId = EffectManager.GetInstance().GetEffectId(effectId);
	}

	public void StartEffect()
	{
		EffectManager.GetInstance().PlayEffect(transform, effectIntId);
	}

	public void StopEffect()
	{
		EffectManager.GetInstance().StopEffect(transform, effectIntId);
	}
}
