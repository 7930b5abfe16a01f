/*
 * Gives a UILabel a shadow: Start creates a child label that copies the parent's pivot, font,
 * overflow and size, draws it in the chosen color just beneath the parent, and Update copies the
 * parent's text into it every frame.
 */
using UnityEngine;

/// <summary>
/// Font effect. UILabel加阴影模糊效果
/// </summary>
public class FontEffect : MonoBehaviour
{
	/// <summary>
	/// The color.阴影颜色
	/// </summary>
	public Color color;
	[HideInInspector][SerializeField] UILabel _effectLabel;
	private UILabel parent;
	/// <summary>
	/// Local Y offset of the shadow; the default -1.5 places it 1.5 units below the parent.
	/// </summary>
	public float offset = -1.50F;
	/// <summary>
	/// Added to the parent's font size, so a size-20 label gets a size-23 shadow by default.
	/// </summary>
	public int sizeOffset = 3;

	void Start()
	{
		parent = gameObject.GetComponent<UILabel>();
		
        if (parent == null)
        {
            return;
        }
		// The field is serialized, so a shadow label kept from an earlier creation is reused
		// rather than duplicated.
		if (_effectLabel == null)
		    CreateEffectLabel();

	}

	void Update() {
        if (parent == null)
            return;
		_effectLabel.text = parent.text;
	}

	/// <summary>
	/// Creates the effect label.
	/// </summary>
	public void CreateEffectLabel()
	{
		// Destroys any previous shadow so repeated calls do not stack copies.
		if (_effectLabel != null)
			DestroyImmediate(_effectLabel.gameObject);

        if (parent == null)
            parent = gameObject.GetComponent<UILabel>();

        if (parent == null)
            return;
		GameObject go = new GameObject();
		NGUIUtility.SetParent(go, parent.gameObject);
		
		_effectLabel = go.AddComponent<UILabel>();
		_effectLabel.pivot = parent.pivot;
		_effectLabel.fontSize = parent.fontSize + sizeOffset;
		// Alpha follows the parent so a faded label gets an equally faded shadow; this also
		// overwrites the public color field.
		color.a = parent.color.a;
		_effectLabel.color = color;
		_effectLabel.bitmapFont = parent.bitmapFont;
		_effectLabel.overflowMethod = parent.overflowMethod;
		// The shadow takes the parent's depth and the parent moves up one so it draws on top; each
		// call raises the parent again.
		_effectLabel.depth = parent.depth;
		parent.depth++;
		
		// ResizeFreely labels size themselves to their text, so width and height are copied only
		// for the other overflow modes.
		if (_effectLabel.overflowMethod != UILabel.Overflow.ResizeFreely)
		{
			_effectLabel.width = parent.width;
			_effectLabel.height = parent.height;
		}
		
		_effectLabel.transform.localPosition = Vector3.zero + Vector3.up * offset;
		_effectLabel.text = parent.text;
            UILabel labelInstance = gameObject.GetComponent<UILabel>();
            if (labelInstance)
            {
                labelInstance.effectStyle = UILabel.Effect.Outline;
                labelInstance.effectColor = color;
            }
        }
}
