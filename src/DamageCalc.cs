using System.Collections.Generic;
using UnityEngine;

public class DamageCalc
{
	/// <summary>
	/// Calculates the damage.
	/// </summary>
	/// <returns>The damage.</returns>
	/// <param name="damage">Damage.</param>
	/// <param name="armour">Armour.</param>
	public float CalcDamage(Damage damage, Armour armour)
	{
		float total = 0;
		// Each damage type applies the full flat damage on its own and the results are added, so
		// 10 damage with BLUNT and SLASH is worked out twice. An empty type list returns 0.
		for (int i = 0; i < damage.types.Count; i++)
		{
			total += ExtracctDamage(damage.damage, damage.types[i], armour);
		}
		return total;
	}
	public float ExtracctDamage(float damage, DamageTypes damageType, Armour armour)
	{
		float attack = damage;
			
		// Factors multiply across armour types: 10 against two matching types with factors 0.5 and
		// 2 stays 10. With no match or no armour types the damage passes through unchanged.
		for (int i = 0; i < armour.types.Count; i++)
		{
			for (int j = 0; j < DamageReductionList.reductionList.info.Count; j++)
			{
				if (DamageReductionList.reductionList.info[j].damageType == damageType)
				{
					bool found = false;
					for (int k = 0; k < DamageReductionList.reductionList.info[j].against.Count; k++)
					{
						// A repeated armour type in the against list applies its factor once for
						// each entry.
						if (DamageReductionList.reductionList.info[j].against[k] == armour.types[i])
						{
							found = true;
							attack = attack * DamageReductionList.reductionList.info[j].effectivenes[k];
						}
					}
				}
			}
		}
		return attack;
	}
	public class Damage
	{
		/// <summary>
		/// This is the flat amount of damage.
		/// </summary>
		public float damage;
		/// <summary>
		/// The percentages are already taken in account with the list of damageTypes, so this list doesn't need to be filled
		/// </summary>
		public List<float> percentages = new List<float>();
		public List<DamageTypes> types = new List<DamageTypes>();
	}
	public class Armour
	{
		public float armour;
		public List<float> percentages = new List<float>();
		public List<ArmourTypes> types = new List<ArmourTypes>();
	}
	public enum ArmourTypes
	{
		WOOD,
		LEATHER,
		CLOTH,
		MAIL,
		PLATE,
		SCALE,
		MAGIC_ARCANE
	}
	public enum DamageTypes
	{
		BLUNT,
		PIRCE,
		SLASH,
		SIEGE,

		MAGIC_ARCANE,
		MAGIC_FIRE,
		MAGIC_ICE,
		MAGIC_WATER,
		MAGIC_AIR,
		MAGIC_EARTH
	}
}	
