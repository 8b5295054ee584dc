/*
 * A key on the on-screen keyboard: the keyboard calls a Setup overload to give it an index, a back
 * reference and, for letter keys, its characters, which are joined into the label.
 */
using UnityEngine;
using Rewired;
using TMPro;

public class OnscreenKey : MonoBehaviour {
    public TextMeshProUGUI text;
    private char[] characters;

    private PF_OnScreenKeyboard parent;
    private int index;

    public KeyType keyType;
    public enum KeyType {LETTER, SPACE, BACKSPACE, CAPITALIZE, CONFIRM }

    #region Accessors

    public char[] Characters {
        get {
            return characters;
        }
    }

    public int Index {
        get {
            return index;
        }
    }

    #endregion
    public void Setup(char[] c, int i, PF_OnScreenKeyboard keyboard) {
        characters = c;
        index = i;

        string chars = string.Empty;
        for (int x = 0; x < c.Length; x++) {
            chars += c[x];
        }

        text.text = chars;
        parent = keyboard;
    }

    /// <summary>
    /// For keys without characters; the label text is left unchanged.
    /// </summary>
    public void Setup(int i, PF_OnScreenKeyboard keyboard) {
        index = i;
        parent = keyboard;
    }
}
