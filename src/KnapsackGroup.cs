/*
 * Serializable group record that sorts by id and claims the knapsack type numbers from id up to,
 * but not including, maxId.
 */
using UnityEngine;

[System.Serializable]
public class KnapsackGroup : System.IComparable<KnapsackGroup>{
	public KnapGroup type;
	public string desc;
	public int id;
    public int maxId;
	public string atlasName;
	
	public int CompareTo(KnapsackGroup other)
	{
        if (id > other.id) {
			return 1;
		}else{
			return -1;
		}
        
	}

    public bool IsGroup(int knapType) {
        return knapType >= id && knapType < maxId;
    }
}
