using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public GameObject player;
    public float cameraHeight = 20f;

    // Update is called once per frame
    void Update() 
     {
         Vector3 temp = player.transform.position;
         // Keeps the camera at z -10 so it sits in front of the 2D scene.
         temp.z = -10; 
         transform.position = temp;
     }
}
