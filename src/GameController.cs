/*
 * Crossfades three looping music tracks by player height, moves the sky at half the player's
 * vertical speed, keeps the sea under the player and reactivates the Facebook SDK on resume.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Facebook.Unity;

public class GameController : MonoBehaviour
{
    public GameObject seaBG;
    public GameObject skyBG;

    public GameObject player;

    private float waterHeigth;
    Sound[] musics = new Sound[4];

    private void Start() {
        Application.targetFrameRate = 60;
        
        // Only three tracks are started, filling musics[0] to [2].
        for(int i = 0; i < 3; i ++) {
            Sound s = SoundMananger.instance.PlayLoop("Music" + (i+1), 1);
            s.source.volume = 0.0f;
            musics[i] = s; 
        }
        
        
        waterHeigth =player.GetComponent<Player>().waterHeigth;
    }

    // Update is called once per frame
    void Update()
    {
        if(player.transform.position.y < waterHeigth) {
            // t is (y + 20) / 20 from the truncated height, floored at -20: at y = -10, t is 0.5,
            // so Music1 plays at 0.5 and Music2 at 0.05.
            float t = Mathf.Abs((-20 - Mathf.Max(-20, (int)player.transform.position.y)) / 20f );
            musics[0].source.volume = 1 - t;
            musics[1].source.volume = t / 10f;
        } else if(player.transform.position.y > 90) {
            // Between 90 and 110, t falls from 1 to 0, so at y = 100 Music2 plays at 0.05 and
            // Music3 at 0.5.
            float t = ((110 - Mathf.Min(110,(int)player.transform.position.y)) / 20f);
            musics[1].source.volume = t / 10f;
            musics[2].source.volume = 1 - t;


        } else {
            musics[0].source.volume = 0f;
            musics[1].source.volume = 0.1f;
            musics[2].source.volume = 0f;
        }

        float parallaxBg = 2;
        skyBG.transform.position = new Vector3(player.transform.position.x, (player.transform.position.y/parallaxBg) + 76.5f ,skyBG.transform.position.z);
        seaBG.transform.position = new Vector3(player.transform.position.x, -15 , seaBG.transform.position.z);
    }
    private void Awake() {
    }

    void OnApplicationPause(bool pauseStatus) {
        // pauseStatus is false when the app resumes.
        if(!pauseStatus) {
            initFB();
        }
    }

    void initFB ()
    {
        if (FB.IsInitialized) {
            FB.ActivateApp();
        } else {
            //Handle FB.Init
            FB.Init( () => {
                FB.ActivateApp();
            });
        }
    }
}
