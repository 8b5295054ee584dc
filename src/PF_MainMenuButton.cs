using UnityEngine;

public class PF_MainMenuButton : MonoBehaviour
{
    /// <summary>
    /// The option number PF_MainMenu acts on; 0 to 4 follow the MenuOptions order.
    /// </summary>
    public int buttonValue;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
