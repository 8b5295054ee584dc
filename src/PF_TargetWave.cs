/*
 * A wave that expires: when its lifetime runs out, it shrinks its mesh to zero height and then
 * destroys itself through the factory. Crashing it spawns a popup before the base handling.
 */
using UnityEngine;
using DG.Tweening;

public class PF_TargetWave : PF_Wave
{
	public enum TargetType {POINTS, TIME, LEVEL, MULTI}
	public TargetType type;
	public float value;

	public float lifeTime;
	
	public GameObject crashedPopup;

	public override void UpdateWave()
	{
		// A lifetime of zero or less never triggers the fade.
		if(lifeTime > 0)
		{
			lifeTime -= Time.deltaTime;
			if(lifeTime <= 0)
			{
				FadeWave();	
			}
		}
		
		crashNeedsUpdating = true;
	}
	
	public void FireWave(PF_Character c, PF_Cell cell, float life) 
	{
		lifeTime = life;
		Setup(c);
		SetCell( cell );
		DoScaleAnimation(0.25f, 0);
	}
	
	public void FadeWave() 
	{
		meshRoot.DOScaleY(0, 0.5f).OnComplete(FadeCallback);
	}
	
	void FadeCallback() {
		Factory.Destroy(gameObject);
	}
	
	public override void WaveHasBeenCrashed ()
	{
		Instantiate(crashedPopup, transform.position, transform.rotation);	
		base.WaveHasBeenCrashed ();
	}
}
