/*
 * Slides the camera rig along x each frame to keep the tagged player in view. It leads by 3 units
 * on the side the player faces and pins the view against a border when the player nears it.
 */
using UnityEngine;

public class CameraManager : MonoBehaviour
{
    GameObject player;
    Camera mainCam;
    public Transform[] borders = new Transform[2];
    void Start()
    {
        
        player = GameObject.FindGameObjectWithTag("Player");
        mainCam = transform.GetChild(0).GetComponent<Camera>();
    }

    void Update()
    {
        Manager();
    }
    void Manager()
    {
        if(borders[0] == null || borders[1] == null)
        {
            return;
        }
        
        float left=Vector2.Distance(borders[0].position,player.transform.position);
        float right = Vector2.Distance(borders[1].position, player.transform.position);
        float newX = 0;
        if (left > 6 && right > 6)
        {
            // When the player is past 6 units from both borders, x scale 1 within 11.85 of the
            // left border, or -1 within 11.85 of the right, pins the view to that border.
            // Otherwise the target leads by 3, so player x 10 with scale 1 gives 7.
            newX = Mathf.Lerp(transform.position.x, left <= 11.85f && player.transform.localScale.x == 1 ? 
                borders[0].position.x+ (mainCam.aspect * mainCam.orthographicSize) : 
                right <= 11.85f && player.transform.localScale.x == -1 ?
                borders[1].position.x - (mainCam.aspect * mainCam.orthographicSize) : 
                player.transform.localScale.x == 1 ? player.transform.position.x-3 : player.transform.position.x+3,
                Time.deltaTime*5);
        }
        else if (left <= 6)
        {
            // Aspect times orthographicSize is half the view width, so the view's left edge lands
            // on the border. The left case is checked before the right one.
            newX = Mathf.Lerp(transform.position.x, borders[0].position.x + (mainCam.aspect * mainCam.orthographicSize),
                Time.deltaTime * 5);
        }
        else if (right <= 6)
        {
            newX = Mathf.Lerp(transform.position.x, borders[1].position.x-( mainCam.aspect*mainCam.orthographicSize), 
                Time.deltaTime * 5);
        }
        transform.position = new Vector3(newX, transform.position.y, transform.position.z);
    }
}
