using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays level chunks one under the other, oldest first. Two exist from the start: the current one
/// and the next.
/// </summary>
public class LevelChunkManager : MonoBehaviour
{
    public PrefabCollectionSettings prefabCollection;
    public float chunkHeight = 10;

    private List<GameObject> chunks = new List<GameObject>();

    private void Start()
    {
        GenerateNextChunk();
        GenerateNextChunk();
    }

    /// <summary>
    /// A random prefab of the collection, one chunk height below the last chunk; the first one sits
    /// at this manager's position.
    /// </summary>
    public void GenerateNextChunk()
    {
        var position = chunks.Count == 0
            ? transform.position
            : chunks[^1].transform.position - new Vector3(0, chunkHeight, 0);
        var prefabs = prefabCollection.prefabs;
        chunks.Add(Instantiate(prefabs[GameManager.gameDaddy.rand.Next(prefabs.Length)], position, Quaternion.identity));
    }

    public GameObject[] GetChunks()
    {
        return chunks.ToArray();
    }

    public void DeleteOldestChunk()
    {
        Destroy(chunks[0]);
        chunks.RemoveAt(0);
    }

    public Transform GetOldestChunkTransform()
    {
        return chunks[0].transform;
    }
}
