/*
 * Sends the same named integer message to another object whenever hovering starts or ends.
 */
using UnityEngine;

public class UISendIntMessageOnHover : MonoBehaviour
{
    private void OnHover(bool hover)
    {
        // The hover flag is not passed on, so entering and leaving look alike to the receiver.
        target.SendMessage(functionName, valueToSend, SendMessageOptions.DontRequireReceiver);
    }

    public int valueToSend;

    public GameObject target;

    public string functionName = "OnSendMessage";
}
