/*
 * Calls a named method on another object, with no argument, when clicked.
 */
using UnityEngine;

public class UISendMessageOnClick : MonoBehaviour
{
    private void OnClick()
    {
        target.SendMessage(functionName);
    }

    public GameObject target;

    public string functionName = "OnSendMessage";
}
