/*
 * Shows up to names.Length text labels, hiding the extras, and fires Animator triggers named
 * "SwitchTo" plus an index to bring one label to the top; ToggleNames flips that top label between
 * indexes 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class PF_HUDNames : MonoBehaviour
{
	public Text[] names;

	private Animator anim;

	private int currentTopName;


	void Awake()
	{
		anim = GetComponent<Animator> ();
	}

	public void SetNames(string n)
	{
		SetNames (new string[] {n});
	}

	public void SetNames(string[] n)
	{
		for(int i = 0;i < names.Length;i++)
		{
			// Labels past the supplied count are hidden, so passing one name leaves only the first
			// label visible.
			if (i >= n.Length)
				names [i].gameObject.SetActive (false);
			else
			{
				names [i].gameObject.SetActive (true);
				names [i].text = n [i];
			}
		}
	}

	public void SwitchToName(int index)
	{
		anim.SetTrigger ("SwitchTo" + index);
		currentTopName = index;
	}

	public void MoveToFront(int index)
	{
		names [index].transform.SetAsLastSibling ();
	}

	public void ToggleNames()
	{
		int next = currentTopName == 0 ? 1 : 0;
		SwitchToName (next);
	}

}
