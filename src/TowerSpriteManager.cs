/*
 * Controls how one tower looks: snow or grass variants, a translucent look while paused, the rank
 * badge and the selection highlight animation. The optional renderers and animators are
 * null-checked, but Paused uses towerSprite directly, so towerSprite must be assigned.
 */
using UnityEngine;

public class TowerSpriteManager: MonoBehaviour {

	public TowerManager tower;
	public SpriteRenderer towerSprite;
	public SpriteRenderer towerShadow;
	public SpriteRenderer artilleryRenderer;
	public SpriteRenderer flagRenderer;
	public SpriteRenderer rankRenderer;
	public Animator flagAnimator;
	public Animator selectionAnimator;

	public SpriteRenderer snowOverlay;
    public SpriteRenderer snowOverlay_bombardier;
    public GameObject snowTerrain;
	public GameObject grassTerrain;

	public void InitSnow(bool isSnowy){
		if(snowOverlay != null)
			snowOverlay.gameObject.SetActive(isSnowy);
		if(snowOverlay_bombardier != null)
			snowOverlay_bombardier.gameObject.SetActive(isSnowy);
		if(snowTerrain!=null)
			snowTerrain.SetActive(isSnowy);
		// Grass is the inverse of snow, so exactly one terrain shows when both are assigned.
		if(grassTerrain != null)
			grassTerrain.SetActive(!isSnowy);
	}

	public void Paused(bool pause)
	{
		// Paused sprites drop to 60% alpha and unpausing restores full opacity; the shadow,
		// artillery and rank renderers keep their colour.
		if(pause)
		{
			towerSprite.color = new Color(1.0f,1.0f,1.0f,0.6f);
			if(snowOverlay != null)
				snowOverlay.color = new Color(1.0f,1.0f,1.0f,0.6f);
			if(snowOverlay_bombardier != null)
				snowOverlay_bombardier.color= new Color(1.0f,1.0f,1.0f,0.6f);
			if(flagRenderer != null)
				flagRenderer.color = new Color(1.0f,1.0f,1.0f,0.6f);
		}
		else
		{
			towerSprite.color = new Color(1.0f,1.0f,1.0f,1.0f);
			if(snowOverlay != null)
				snowOverlay.color = new Color(1.0f,1.0f,1.0f,1.0f);
			if(snowOverlay_bombardier != null)
				snowOverlay_bombardier.color= new Color(1.0f,1.0f,1.0f,1.0f);
			if(flagRenderer != null)
				flagRenderer.color = new Color(1.0f,1.0f,1.0f,1.0f);
		}
	}

	public void SetRank(int newRank)
	{
		if(rankRenderer!=null)
		{
			// Ranks are 1-based: rank 1 uses rankIcons[0], so newRank must be between 1 and the
			// number of icons.
			rankRenderer.sprite = GUIManager.GUIMain.rankIcons[newRank-1];
		}
	}

	public void Highlight()
	{
		if(selectionAnimator != null)
			selectionAnimator.SetBool("selected",true);
	}

	public void Dehighlight()
	{
		// While the tower is still selected the highlight stays on, so Dehighlight clears it only
		// for an unselected tower.
		if(!tower.towerSelected && selectionAnimator != null)
			selectionAnimator.SetBool("selected",false);
	}

}
