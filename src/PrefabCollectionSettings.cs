/*
 * ScriptableObject asset that holds an array of prefabs and can be created from the editor's
 * Create menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/PrefabCollectionSettings", order = 1)]
public class PrefabCollectionSettings : ScriptableObject
{
    public GameObject[] prefabs;
}
