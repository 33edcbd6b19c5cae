/*
 * Spawns Bob from the Prefabs/Characters/Bob resource at this position during Awake, applies the
 * spawner's flip and skin, then deactivates the spawner.
 */
using UnityEngine;

public class BobSpawner : MonoBehaviour
{
    public enum Hat
    {
        Standart,
    }

    /// <summary>
    /// Abilities values are bit flags, so several can be combined in one bobAbilities value.
    /// </summary>
    public enum Abilities
    {
        None = 0,
        abb1 = 1 << 0,
        abb2 = 1 << 1,
        abb3 = 1 << 2,
    }

    public enum Skin
    {
        standard,
        jump,
        black,
    }

    public bool isFlipX;

    [HideInInspector]
    public Abilities bobAbilities;

    [HideInInspector]
    public Skin skin;

    [HideInInspector]
    public Hat hat;

    private GameObject bob;

    void Awake()
    {
        SpawnBob();
        gameObject.SetActive(false);
    }

    void SpawnBob()
    {
        bob = Instantiate(Resources.Load("Prefabs/Characters/Bob") as GameObject, transform.position, Quaternion.identity);
        bob.name = "Bob";
        // Bob becomes a sibling of the spawner, so deactivating the spawner leaves him active.
        bob.transform.SetParent(transform.parent);
        bob.GetComponent<BobController>().isFlipped = isFlipX;
        bob.GetComponent<BaseItem>().StartItem();
        bob.GetComponent<BobController>().ChangeBobSkin(skin.ToString());
    }
}
