/*
 * A shield marker with one hit point at a given side and position. TakeHit spends the point and
 * plays the break animation, and returns false once the shield is already broken. Activate and
 * Deactivate change only its look.
 */
using UnityEngine;

public class PF_HandicapShield : MonoBehaviour
{
	public SpriteRenderer sprite;

	public int HP
	{get {return hp;}}
	
	private Animation anim;
	private PF_Character.Side side;
	private int position;
	public int Position 
	{get {return position;}}
	
	private int hp = 1;

	void Awake()
	{
		sprite = GetComponentInChildren<SpriteRenderer>();	
		anim = GetComponent<Animation>();
	}
	
	public void Setup(PF_Character.Side s, int p)
	{
		side = s;
		position = p;
	}

	public void Deactivate()
	{
		sprite.color = new Color(1, 1, 1, 0.5f);
		anim.Stop();
		sprite.transform.localPosition = Vector3.zero;	
	}

	public void Activate()
	{
		sprite.color = Color.white;
		anim.Play("ShieldActive");
	}

	public bool TakeHit()
	{
		if(hp <= 0) // already broken, no more health
			return false;
		
		hp--;
		
		if(hp <= 0)
			Break();
		
		return true;
	}
	
	public void Break()
	{
		anim.Play("ShieldBreak");
	}
	
}
