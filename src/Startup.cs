using UnityEngine;
using UnityEngine.SceneManagement;

public class Startup : MonoBehaviour
{

    public Texture2D titlePicture;//titlebild snyggad upp lite

    float waitTime = 0.2f;//förhöj för prod. så man hinner läsa

    void Start()
    {
    }
    void OnGUI()
    {

        int r = Screen.height;
        // Draws a 2:1 box centred horizontally and as tall as the screen; at 1920x1080 it spans x
        // -120 to 2040, cropping the sides.
        GUI.DrawTexture(new Rect(Mathf.RoundToInt(Screen.width * 0.5f) - r, 0, r * 2, r), titlePicture);//Rat uträknat bildförhållande	

    }

    void Update()
    {
        waitTime -= Time.deltaTime;
        if (waitTime <= 0f)//vänta lite
        {
            // Scene index 1 in the build list; this runs on the first frame the countdown reaches
            // zero.
            SceneManager.LoadScene(1); //ladda scene

        }
    }
}
