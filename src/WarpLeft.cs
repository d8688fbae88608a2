/*
 * Spawns one copy of warpPrefab once this object is more than checkX units ahead of the player in
 * x. The copy is placed offsetX units to the left and 0.01 further back in z. Example: with checkX
 * 5 and the player at x 10, an object at x 15.1 spawns a copy at x -3.8.
 */
using UnityEngine;

public class WarpLeft : MonoBehaviour
{
    public GameObject warpPrefab;
    GameObject player;
    GameObject warpBoth;
    public float checkX;
    public bool canInstantiate = true;
    public bool canDestroy = true;
    public float offsetX = 18.9f;

    // Start is called before the first frame update
    void Start()
    {
        player = GameObject.Find("Player");
        warpBoth = GameObject.Find("WaveWarpBoth");
    }

    // Update is called once per frame
    void Update()
    {
        if (transform.position.x > player.transform.position.x + checkX && canInstantiate)
        {
            Instantiate(warpPrefab, new Vector3(transform.position.x - offsetX, transform.position.y, transform.position.z + 0.01f), new Quaternion());
            // Clearing the flag limits each object to one spawn.
            canInstantiate = false;
        }
    }
}
