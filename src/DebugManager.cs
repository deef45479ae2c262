/*
 * Holds a reference to a UI Text for logs and does nothing else.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugManager : MonoBehaviour
{
    public Text logsText;

    // Start is called before the first frame update
    void Start()
    {
        
    }
}
