using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DamageReductionList : ScriptableObject
{
	public List<DamageReduction> info;

	public static DamageReductionList _reductionList;

	/// <summary>
	/// Returns the reduction list. This list keeps track of how and how much damage a type does to an armour
	/// Armour types are oposite of a damage type and therefore creates a list of a damage type with armour types that are weak to that type.
	/// it is possible to reverse this script to get the effectiveness of a armor type against a damage type though not suggested.
	/// </summary>
	/// <value>The reductionlist.</value>
	public static DamageReductionList reductionList
	{
		get{
			// The asset is loaded once from Resources and kept in the static. If it is missing,
			// the result is null, the load is tried again on every access, and the damage code
			// throws.
			if (_reductionList == null)
			{
				_reductionList = Resources.Load("DamageReductionList") as DamageReductionList;
			}
			return _reductionList;}
	}

	[System.Serializable]
	public class DamageReduction
	{
		public DamageCalc.DamageTypes damageType;
		public List<DamageCalc.ArmourTypes> against = new List<DamageCalc.ArmourTypes>();
		/// <summary>
		/// effectivenes[k] is the factor for against[k], so this list must be at least as long as
		/// against.
		/// </summary>
		public List<float> effectivenes = new List<float>();
	}
}
