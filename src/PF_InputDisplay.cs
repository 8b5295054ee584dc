/*
 * Shows or hides a panel of controller input prompts. Setup passes the controller type and name to
 * every element. ShowInputs turns the panel on and sets each prompt separately. HideInputs turns
 * off only the root, so each prompt keeps its on or off state until the next ShowInputs call.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class PF_InputDisplay : MonoBehaviour
{
    public enum Inputs
    {
        ATTACK,
        SWAP,
        HYPE,
        CANCEL_SWAP,
        MOVE
    }

    public ControllerInputDisplay[] inputDisplayElements;

    /// <summary>
    /// The default empty controllerName is passed unchanged to each element.
    /// </summary>
    public void Setup(ControllerType type, string controllerName = "")
    {
        for (int i = 0; i < inputDisplayElements.Length; i++)
        {
            inputDisplayElements[i].SetCurrentController(type, controllerName);
        }
    }

    /// <summary>
    /// Elements are toggled by their Inputs value, so the array needs at least five entries in
    /// that order.
    /// </summary>
    public void ShowInputs(bool attack, bool swap, bool hype, bool cancel, bool move)
    {
        this.gameObject.SetActive(true);
        inputDisplayElements[(int)Inputs.ATTACK].gameObject.SetActive(attack);
        inputDisplayElements[(int)Inputs.SWAP].gameObject.SetActive(swap);
        inputDisplayElements[(int)Inputs.HYPE].gameObject.SetActive(hype);
        inputDisplayElements[(int)Inputs.CANCEL_SWAP].gameObject.SetActive(cancel);
        inputDisplayElements[(int)Inputs.MOVE].gameObject.SetActive(move);
    }

    public void HideInputs()
    {
        this.gameObject.SetActive(false);
    }
}
