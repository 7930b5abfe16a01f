/*
 * Maps each KnapsackType to the KnapsackGroup whose inclusive id range [id, maxId] contains its
 * integer value. The lookup uses the group list of the most recently awakened instance.
 */
using UnityEngine;
using System.Collections.Generic;

public class KnapsackTools : MonoBehaviour {
	public List<KnapsackGroup> Group;
	private Dictionary<KnapGroup, KnapsackGroup> DicGroups;
	private static KnapsackTools instance;
	
	public void Awake()
	{
		instance = this;
		DicGroups = new Dictionary<KnapGroup, KnapsackGroup>(new FastEnumIntEqualityComparer<KnapGroup>());
		for (int i = 0; i < Group.Count; i++) {
			DicGroups[Group[i].type] = Group[i];
		}
	}
	public static KnapGroup GetKnapGroupType(KnapsackType type)
	{
		KnapsackGroup t = GetKnapGroup(type);
		if (t==null) {
			return KnapGroup.None;
		}
		return t.type;
	}
	public static KnapsackGroup GetKnapGroup(KnapsackType type)
	{
		for (int i = 0; i < instance.Group.Count; i++) {
			int id = (int) type;
			// The first matching range in list order wins; when nothing matches, a new default
			// KnapsackGroup is returned instead of null.
			if (id <= instance.Group[i].maxId && id >= instance.Group[i].id ) {
				return (instance.Group[i]);
			}
		}
		return new KnapsackGroup();
	}

	public static bool isEquip(KnapsackType type)
	{
		KnapsackGroup t = GetKnapGroup(type);
		if (t==null) {
			return false;
		}
		return t.type==KnapGroup.Equip;
	}
}
