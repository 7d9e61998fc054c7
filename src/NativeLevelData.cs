/*
 * Asset that wraps one level definition; the provider loads it from Levels/.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "（请你自己改个名)", menuName = "Monsu2/LevelEdit/level", order = 0)]
public class NativeLevelData : ScriptableObject {
	public WorldDataProvider.LevelDefinition data;
}
