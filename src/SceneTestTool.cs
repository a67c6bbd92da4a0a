/*
 * Instantiates the game pool prefab on Awake without registering as a scene.
 */
using UnityEngine;

public class SceneTestTool : MonoBehaviour
{
    GameObject ObjPoolGame;

    public GameObject PrefabGamePool;

    public void Awake()
    {
        ObjPoolGame = Instantiate(PrefabGamePool);
    }
}
