using UnityEngine;
using System.Collections;

public class TestScene : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        gameObject.AddComponent<ResourceManager>();

        StartCoroutine(test());
    }

    IEnumerator test()
    {
        // ResourceManager must finish init before any ResourceLoader runs.
        yield return ResourceManager.instance.init();

        ResourceLoader res = new ResourceLoader("Prefabs/Scenes/Stage_1.prefab", typeof(GameObject));
        yield return res;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
