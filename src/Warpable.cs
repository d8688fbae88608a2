/*
 * Spawns one copy of warpPrefab once this object falls more than checkX units behind the player in
 * x. The copy is placed offsetX units to the right and 0.01 nearer in z. Example: with the player
 * at x 10, an object at x 5.9 passes the x 6 cutoff and spawns a copy at x 9.8.
 */
using UnityEngine;

public class Warpable : MonoBehaviour
{
    public GameObject warpPrefab;
    GameObject player;
    GameObject warpBoth;
    public bool canInstantiate = true;
    public bool canDestroy = true;
    public float checkX = 4;
    public float offsetX = 3.9f;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        warpBoth = GameObject.Find("WaveWarpBoth");
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.x < player.transform.position.x - checkX && canInstantiate)
        {
            Instantiate(warpPrefab, new Vector3(transform.position.x + offsetX, transform.position.y, transform.position.z - 0.01f), new Quaternion());
            // Clearing the flag limits each object to one spawn.
            canInstantiate = false;
        }
    }
}
