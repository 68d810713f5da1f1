/*
 * Data only: a serializable pair of a breakable prefab and its horizontal-flip flag, and an asset
 * that groups level templates into single, double and triple crystal lists.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class BreakableInfo
{
    public GameObject prefab;
	public bool canBeFlippedHorizontally;
}

public class LevelTemplateInfos : ScriptableObject
{
    #region Public Variables

    [Header("Single Crystal Templates:")]
    public List<LevelTemplateInfo> singleCrystalLevelTemplateList;
    [Header("Double Crystal Templates:")]
	public List<LevelTemplateInfo> doubleCrystalLevelTemplateList;
    [Header("Triple Crystal Templates:")]
	public List<LevelTemplateInfo> tripleCrystalLevelTemplateList;
	#endregion
}
