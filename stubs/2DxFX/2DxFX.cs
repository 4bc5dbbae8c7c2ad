// Stand-in for the 2DxFX shader components _2dxFX_Outline and _2dxFX_EnergyBar: their settings are
// kept, nothing is drawn.
using UnityEngine;

public class _2dxFX_Outline : MonoBehaviour
{
    public bool ActiveChange = true;
    public float _Alpha = 1f;
    public float _OutLineSpread;
    public Color _ColorX = Color.white;
}

public class _2dxFX_EnergyBar : MonoBehaviour
{
    public float BarProgress;
}
