/*
 * Sends a named integer message to another object on each click.
 */
using UnityEngine;

public class UISendIntMessageOnClick : MonoBehaviour
{
    private void OnClick()
    {
        // Targets without a method of that name are skipped without an error.
        target.SendMessage(functionName, valueToSend, SendMessageOptions.DontRequireReceiver);
    }

    public int valueToSend;

    public GameObject target;

    public string functionName = "OnSendMessage";
}
