/*
 * Collects log messages in memory, echoes each to the Unity console and shows the full history in
 * a UI Text, rebuilding the whole text on every call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomDebug : MonoBehaviour
{
    // The Text component where logs will be displayed.
    public Text logs;

    private List<string> debugMessages = new List<string>();

    // Called when the script instance is being loaded.
    private void Awake()
    {
        // This only reports a missing Text; Log still works and keeps storing messages.
        if (logs == null)
        {
            Debug.LogError("Logs Text is not assigned in the inspector.");
        }
    }

    // Custom log function to handle all logging and display.
    public void Log(string message)
    {
       
        Debug.Log(message);

        // Add the incoming message to the debugMessages list.
        debugMessages.Add(message);

        // Now update the text on the canvas to show the new message.
        UpdateLogsDisplay();
    }

    // this joins all the messages from the list into one string
    public string GetAllMessages()
    {
        // The list is never trimmed, so the joined text grows with every message logged.
        return string.Join("\n", debugMessages);
    }

    // this function updates all the logs being displayed on the canvas 
    private void UpdateLogsDisplay()
    {
        if (logs != null)
        {
            logs.text = GetAllMessages();
        }
        else
        {
            Debug.LogError("Logs Text component is null.");
        }
    }

}
