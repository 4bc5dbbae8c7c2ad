/*
 * Gives a province sprite's material a normal map and emission, then registers the province's
 * position and GameObject with TacticalMapManager under an ID read from the object's name;
 * ProvinceSpritesManager calls Init for each province.
 */
using UnityEngine;

public class ProvinceGraphicsHandler : MonoBehaviour
{

    public GameObject settlement;

    public SpriteRenderer provinceRenderer;
    public Texture normals;


    // Start is called before the first frame update
    void Start()
    {
      
    }

    public void Init()
    {
        Material material = provinceRenderer.material;

        material.SetTexture("_BumpMap", normals);
        material.EnableKeyword("_EMISSION");
        material.EnableKeyword("_NORMALMAP");
        material.SetFloat("_BumpScale", 0.25f);


        provinceRenderer.material = material;


        // int.Parse throws unless the object's name is a plain integer.
        int provinceID = int.Parse(gameObject.name);

        //ADD TO LISTS
        TacticalMapManager.tmm.provincesPosition.Add(provinceID, gameObject.transform.position);
        TacticalMapManager.tmm.provincesSprites.Add(provinceID, gameObject);
    }




}
