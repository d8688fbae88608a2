/*
 * Drifts an obstacle or pickup leftward at a randomly rolled speed and recycles it once it falls
 * far behind the player. Each frame it moves left, and when it is 20 units behind the player in x
 * it jumps 20 units ahead and re-rolls its speeds. On contact with the collider named "Player", a
 * destructible object plays its particles, fades out and is destroyed, while a collectible object
 * is destroyed at once. The isAlive flag stops movement for the rest of the object's life.
 */
using UnityEngine;
using DG.Tweening;

public class SpawnableObject : MonoBehaviour
{
    public bool isDestructible = false;
    public bool isColectible = false;
    GameObject player;
    float speedX = 1;
    float speedY = 1;

    public float minSpeedX = 1;
    public float maxSpeedX = 2;

    public float minSpeedY = 1;
    public float maxSpeedY = 2;

    public int goldReward = 10;

    /// <summary>
    /// Cleared on any player hit, so Update stops moving the object.
    /// </summary>
    bool isAlive = true;

    // Start is called before the first frame update
    void Start()
    {
        // Update reads this object's position every frame, so the scene must contain an object
        // with exactly this name.
        player = GameObject.Find("Player");
        initSpeed();
    }

    void initSpeed()
    {
        // Float Random.Range draws from the inclusive range, so the defaults give a speed between
        // 1 and 2 units per second.
        speedX = Random.Range(minSpeedX, maxSpeedX);
        speedY = Random.Range(minSpeedY, maxSpeedY);
    }

    // Update is called once per frame
    void Update()
    {
        if (!isAlive)
        return;
        // Translate works in the object's local space by default, so a rotated object drifts along
        // its own left axis.
        transform.Translate(-Vector3.right * speedX * Time.deltaTime);

        int farAway = 20;

        // Example: with the player at x 50, an object at x 29 is past the 30 cutoff and is moved
        // to x 70 at the same height and depth.
        if (transform.position.x < player.transform.position.x - farAway)
        {
            transform.position = new Vector3(player.transform.position.x + farAway, transform.position.y, transform.position.z);
            initSpeed();
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.name == "Player" && isDestructible)
        {
            // The first child is expected to hold the ParticleSystem used as the break effect.
            var particleGO = transform.GetChild(0).gameObject;
            particleGO.GetComponent<ParticleSystem>().Play();
            // Disabling the collider stops further hits from firing while the 1.5 second fade
            // plays.
            GetComponent<BoxCollider2D>().enabled = false;
            transform.GetComponent<SpriteRenderer>().DOFade(0, 1.5f).OnComplete(() => Destroy(gameObject));
            isAlive = false;
        }

        if (col.collider.name == "Player" && isColectible)
        {
            GetComponent<BoxCollider2D>().enabled = false;
            Destroy(gameObject);
            isAlive = false;
        }
    }
}
