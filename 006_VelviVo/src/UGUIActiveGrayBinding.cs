/*
 * Turns a gray effect on the Graphic on or off from a bound boolean by setting the _GrayEnable
 * float on a material. When no shader is assigned, it is looked up by name. On the first applied
 * value, a material is created from that shader and given to the Graphic. Later values only change
 * the float.
 */
using UIBinding;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public class UGUIActiveGrayBinding : BooleanBinding
{
    [InspectorReadOnly]
    public Graphic _graphic;
	public Shader _grayShader;
    private Material _grayMat;

    public override void Awake()
    {
        base.Awake();
        OnValidate();
    }

    private void Reset()
    {
        OnValidate();
    }

    protected override void OnValidate()
    {
        base.OnValidate();
        if (_graphic == null)
        {
            _graphic = GetComponent<Graphic>();
        }
        if(_grayShader == null)
        {
            _grayShader = Shader.Find("UI/CustomGray");
        }
    }

    protected override void ApplyNewValue(bool newValue)
    {
        if(_grayMat == null && _grayShader!=null)
        {
            _grayMat = new Material(_grayShader);
            _graphic.material = _grayMat;
        }
        if (enabled && _grayMat != null && _grayMat.HasProperty("_GrayEnable"))
		{
			_grayMat.SetFloat("_GrayEnable", newValue ? 1f : 0f);
		}
    }
}
