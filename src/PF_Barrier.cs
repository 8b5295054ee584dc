/*
 * A barrier occupies one playfield cell, marks it blocked and shrinks level by level. SetSize
 * drives height from a per-level timer that Update counts down. GrowByTicks, TickDown and
 * SetSizeTicks drive it from an outside tick meter instead. Both paths rescale the mesh, refresh
 * the countdown text and destroy the barrier once height reaches zero. On destruction, barriers
 * lying between it and the dividing line each slide one cell into the gap. A shine effect freezes
 * the timer while it plays.
 */
using UnityEngine;
using System;
using System.Collections;
using TMPro;
using UnityEngine.UI;
using DG.Tweening;

public class PF_Barrier : MonoBehaviour {

	public Transform mesh;
	public TextMeshProUGUI countdown;
	public Image fillSprite;

	private PF_Character.Side mySide;
	public PF_Character.Side MySide
	{ get { return mySide; } }

	private int height;
	public  int Height
	{ get { return height; } }
	
	private PF_Cell myCell;
	public PF_Cell MyCell { get { return myCell; } }
	
	public float timer;
	public float timePerLevel = 2.0f;
	public float timeScalePerLevel = 0.2f;
	public float heightScale = 0.2f;
	public int maxHeight = 5;
	public int ticksPerLevel = 4;

	Animation anim;

	private bool beingCrushed;
	private int ticks;

    public GameObject shineLayer;
    Material          shineMat;
    bool              lockdown;

	void Awake() {
		anim = GetComponent<Animation>();
	    			
		// A single copy of the first renderer's material is shared by every shine renderer, so one
		// color or offset tween drives all pieces of this barrier together; shineLayer must
		// contain at least one renderer.
		var children = shineLayer.GetComponentsInChildren<Renderer>();
		shineMat     = Instantiate(children[0].material);
		
		for(int i = 0; i < children.Length; i++) {
			children[i].material = shineMat;
		}
		
		shineLayer.SetActive(false);
	}
	
	void Update() {
	    // While this side's team is in its mercy state, the timer does not run at all.
	    if( PF_GameplayManager.GetTeamFromSide(mySide).InMercyState() )
	        return;
	    
	    // A timer at zero or below stays idle until SetSize resets it, and lockdown pauses the
	    // countdown.
	    if( !lockdown && timer > 0 ) {
			timer -= Time.deltaTime;
			// Each expiry drops one level, and SetSize restarts the timer for the new height, so
			// the barrier counts down to destruction.
			if( timer <= 0 )  
				SetSize(height - 1);
		}
	}
	
	void OnEnable() {
		beingCrushed = false;
	}
	
	void OnDisable() {
		lockdown = false;
	}
	
	public void CreateBarrier(PF_Cell c, int h) {
		SetCell(c);
        SetSize(h);
		PF_GameplayManager.Playfield.AllBarriers.Add(this);

		// Lockdown applies when the barrier stands in the column next to the dividing line on its
		// own side: LinePosition - 1 on the left, LinePosition on the right.
		if ((mySide == PF_Character.Side.LEFT  && c.xCoord == PF_GameplayManager.Playfield.LinePosition - 1) ||
		    (mySide == PF_Character.Side.RIGHT && c.xCoord == PF_GameplayManager.Playfield.LinePosition    ))
		{
			Debug.Log ("BARRIER LOCKDOWN!!");
			PF_Playfield.BarrierShineEffect(this);
		}
	}

	public void SetCell(PF_Cell c) {
		// The old cell is released only while it still points at this barrier, so moving away
		// never erases another barrier's claim.
		if(myCell != null && myCell.curBarrier == this) {
			myCell.barrierState = PF_Cell.BarrierState.CLEAR;
			myCell.CurBarrier = null;
		}

		myCell = c;

		myCell.barrierState = PF_Cell.BarrierState.BLOCKED;
		myCell.CurBarrier = this;

		this.transform.position = myCell.transform.position;

		// Any cell missing from the left side's list is treated as right.
		if(PF_Playfield.GetCellsForSide(PF_Character.Side.LEFT).Contains(myCell))
			mySide = PF_Character.Side.LEFT;
		else
			mySide = PF_Character.Side.RIGHT;

		if(c.block != null)
			c.block.DisableOutlines();
		
		PF_Playfield.PlayfieldUpdated();
	}

	/// <summary>
	/// Same as SetSize, but the timer is left untouched; the tick-driven methods use this variant.
	/// </summary>
	public void SetSizeTicks(int h) {
		int oldHeight = height;
		
		height = h;
		
		if(oldHeight < height) {
			PlayBuildupSound();
			
			if(!beingCrushed)
				anim.Play("BarrierGrow");
		}
		else if(oldHeight > height && height >= 0)
		{
			PlayCountdownSound();
		}
		
		// Zero or negative height destroys the barrier, and the return skips the mesh update.
		if(height <= 0)
		{
			DestroyBarrier();
			return;
		}
		
		Vector3 newScale = mesh.localScale;
		newScale.y = height * heightScale;
		mesh.localScale = newScale;
		
		Vector3 newPos = mesh.localPosition;
		// Height 3 with heightScale 0.2 gives a Y scale of 0.6 and a Y position of 0.3.
		newPos.y = newScale.y / 2;
		mesh.localPosition = newPos;
		
		countdown.text = height.ToString();
		
		PF_Playfield.PlayfieldUpdated();
	}

	public void SetTicks(int t) {
		ticks = t;
		fillSprite.fillAmount = (float)ticks / ticksPerLevel;
	}
	
	public void SetSize(int h) {
		int oldHeight = height;
		
		height = h;
		
		if(oldHeight < height) {
			PlayBuildupSound();

			if(!beingCrushed)
				anim.Play("BarrierGrow");
		}
		else if(oldHeight > height && height >= 0)
		{
			PlayCountdownSound();
		}
		
		if(height <= 0)
		{
			DestroyBarrier();
			return;
		}
		
		// With the defaults, height 1 lasts 2.0 s and height 5 lasts 2.0 + 4 × 0.2 = 2.8 s.
		timer = timePerLevel + ((height - 1) * timeScalePerLevel);
		
		Vector3 newScale = mesh.localScale;
		newScale.y = height * heightScale;
		mesh.localScale = newScale;
		
		Vector3 newPos = mesh.localPosition;
		newPos.y = newScale.y / 2;
		mesh.localPosition = newPos;
		
		countdown.text = height.ToString();
		
		PF_Playfield.PlayfieldUpdated();
	}
	
	public void DestroyBarrier() {
		// An offset of 1 or more puts the barrier right of the line, and FillIn(-1) pulls in
		// barriers from the line side. An offset of -2 or less mirrors this. Columns next to the
		// line have nothing between them and the line.
		int offset = myCell.xCoord - PF_GameplayManager.Playfield.LinePosition;
		if(offset >= 1) {
			FillIn(-1);
		}
		else if(offset <= -2) {
			FillIn(1);
		}
		// FillIn may already have moved a neighbouring barrier into this cell through SetCell, and
		// that barrier now owns it, so the cell is cleared only while it still points here.
		if(myCell.curBarrier == this) {
			myCell.barrierState = PF_Cell.BarrierState.CLEAR;
			myCell.CurBarrier = null;
		}
		height = 0;
		PF_GameplayManager.Playfield.AllBarriers.Remove(this);
		PF_Playfield.PlayfieldUpdated();
		
		Factory.Destroy(this.gameObject);
	}
	
	/// <summary>
	/// At max height, growth just refills the tick meter to full instead of adding a level.
	/// </summary>
	public void GrowByTicks() {
		if(height >= maxHeight) 
			SetTicks(ticksPerLevel);
		else 
			SetSizeTicks(height + 1);
	}
	
	/// <summary>
	/// When ticks run out, one level is lost, and the meter is refilled only if the barrier
	/// survived.
	/// </summary>
	public void TickDown() {
		SetTicks(ticks - 1);
		if(ticks <= 0) {
			SetSizeTicks(height - 1);
			if(height > 0) {
				SetTicks(ticksPerLevel);
			}
		}
	}

	private void FillIn(int direction) {
		PF_Cell currentDist = PF_GameplayManager.Playfield.GetCell(myCell.xCoord + direction, myCell.yCoord);
		PF_Cell prevDist = myCell;
		
		// The chain stops at the first cell with no barrier or past the grid edge; each barrier
		// moves into the cell just vacated.
		while(currentDist != null && currentDist.CurBarrier != null) {
			currentDist.CurBarrier.SetCell(prevDist);
			
			prevDist = currentDist;
			currentDist = PF_GameplayManager.Playfield.GetCell(currentDist.xCoord + direction, currentDist.yCoord);
		}
	}

	private void PlayBuildupSound() {
		
		// The clip index is clamped to the last clip: height 7 with 5 clips plays index 4.
		AudioManager.PlayOneShot(PF_SoundBank.instance.barrierBuildup[Mathf.Min(height - 1, PF_SoundBank.instance.barrierBuildup.Length - 1)], true, this.transform.position, true);
		
	}

	private void PlayCountdownSound() {
	}
	
	public void StartCrushAnimation() {
		anim.Play("BarrierCrush");
		// beingCrushed suppresses the grow animation until OnEnable clears it.
		beingCrushed = true;
	}
	
	public void CrushComplete() {
		SetSizeTicks(0);	
	}
	
    public void ShineEffect(float delay, float duration, float totalDuration, int direction) {
        // The direction sign flips the texture scale. A negative direction starts at offset 0.5,
        // and either way the offset tweens to start + 1 after the delay.
        float   startOffset = direction < 0 ? 0.5f : 0;
                
        shineMat.color = new Color(1,1,1,120/255f);

        shineMat.SetTextureScale ("_MainTex", new Vector2(.5f,  0) * direction);       
        shineMat.SetTextureOffset("_MainTex", new Vector2(startOffset,0));
        shineLayer.SetActive(true);

        shineMat.DOOffset(new Vector2(startOffset + 1, 0), duration).SetDelay(delay);
        StartCoroutine(LockDown(totalDuration));
    }

    void ShineEffectComplete() {
        shineLayer.SetActive(false);
        lockdown    = false;
    }
    
    /// <summary>
    /// The lock holds for the full duration. A brief brighten then fade follows, and its completion
    /// hides the layer and unlocks the timer. OnDisable also clears the lock.
    /// </summary>
    IEnumerator LockDown(float duration) {
        lockdown = true;
        
        yield return new WaitForSeconds(duration);
        
        var seq = DOTween.Sequence();
        seq.Append(shineMat.DOColor(new Color(1,1,1,160/255f), .075f));
        seq.Append(shineMat.DOColor(new Color(1,1,1,0), .25f)).OnComplete(ShineEffectComplete);
        seq.Play();
    }
}
