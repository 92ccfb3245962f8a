/*
 * Empty ScriptableObject asset type that can be created from the editor's Create menu under
 * ScriptableObjects.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/LevelChunkSettings", order = 1)]
public class LevelChunkSettings : ScriptableObject
{
}
