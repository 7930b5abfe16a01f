/*
 * Lays out a rich text string as a chain of NGUI UILabel and UISprite children, wrapping at
 * maxWidth and anchored at the top left or top right. RefreshText swaps each color code for a
 * placeholder character, then feeds characters one at a time to AddNewChar, which grows the
 * current label, closes labels around images, places sprites through InsertImage and moves down
 * through ChangeLine. Labels and sprites are pooled and reused by index on every rebuild, with
 * leftovers disabled at the end. Right-anchored text that needs a second line restarts the layout
 * in a left-anchored mode, and the nested RefreshText tells the outer pass to stop by returning
 * false.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 如果输入字符，逻辑大概如下：
/// 当不是转义字符时，当前label不存在的话，创建一个，
/// 清空当前字符串，并且赋值给当前label，并以当前x坐标为其起点
/// 改变状态，尝试在当前label中加字符
/// 如果宽度超了，回退上一步，把当前label的起点，赋值给现有X，换行
/// 加上现在的字符。
/// </summary>
public class RichDialogBaseNGUI : MonoBehaviour
{

    public const char ESCAPE_CHARACTER = '#';
    /// <summary>
    /// Stands in for each color code during layout; any literal occurrence in the input is stripped
    /// before the codes are replaced.
    /// </summary>
    private const char BBCODE_SIGN = '$';
    public const int MIN_LINE = 100;
    [SerializeField]
    private string _realStr = string.Empty;
    private string buffStr = string.Empty;
    /// <summary>
    /// Set by SetOffsetHeight and copied into _labelHeight on each rebuild; when nonzero it fixes
    /// the line height used for wrapping and image alignment.
    /// </summary>
    private int offsetHeight = 0;
    /// <summary>
    /// Top-left of the next label or sprite in local space; y starts at 0 and only decreases, one
    /// line step per ChangeLine.
    /// </summary>
    Vector2 currentInputPos = Vector2.zero;
    private int _width = 0;
    private int _height = 0;

    [SerializeField]
    private ModelType _modelType = ModelType.TopLeft;

    [SerializeField]
    private int _maxWidth = 200;

    [SerializeField]
    private int _fontSize = 25;
    [SerializeField]
    private UIFont _nguiFont;
    [SerializeField]
    private UIAtlas _nguiAtlas;
    [SerializeField]
    private Color _color = Color.white;
    [SerializeField]
    private int _depth = 0;
    [SerializeField]
    private int _spacingY = 0;
    [SerializeField]
    private bool _useOutLine = false;
    [SerializeField]
    private int distanceX = 1;
    [SerializeField]
    private Color _outlineColor = Color.black;

    [HideInInspector, SerializeField]
    private List<UILabel> labelList = new List<UILabel>();
    [HideInInspector, SerializeField]
    private List<UISprite> spriteList = new List<UISprite>();
    /// <summary>
    /// Pool cursors: how many labels and sprites this rebuild has taken; items at or past them are
    /// disabled by DisableUselessObj.
    /// </summary>
    int labelI = 0;
    int spriteI = 0;

    /// <summary>
    /// Becomes true after the first OnEnable; until then, unless canEditor is set, setters store
    /// values without rebuilding.
    /// </summary>
    private bool isEnable = false;

    private bool isEscape = false;

    /// <summary>
    /// True during the restarted layout used when right-anchored text needs more than one line:
    /// items then use left pivots, are shifted left by maxWidth and advance x to the right.
    /// </summary>
    private bool isVirtualLeft = false;

    /// <summary>
    /// Pixels used so far on the current line, compared with maxWidth to decide wrapping.
    /// </summary>
    private int currentLineWidth = 0;
    private UILabel currentLabel = null;
    private List<Transform> currentLineLabelList = new List<Transform>();
    /// <summary>
    /// Largest amount by which a sprite on the current line is taller than labelHeight; text on
    /// that line is pushed down by it so its bottom lines up with the images.
    /// </summary>
    private int currentLineLabelYOffset = 0;
    /// <summary>
    /// Width of currentLabel after the previous character, so the growth from each new character
    /// can be measured.
    /// </summary>
    private int lastWidth = 0;
    /// <summary>
    /// Items on the single line of right-anchored text; each time the line grows, all but the
    /// newest entry shift left by the growth so the line keeps ending at x = 0.
    /// </summary>
    private List<Transform> rightTypeFirstLineList = new List<Transform>();
    private int _labelHeight = 0;
    public bool canEditor = false;
    public string realStr
    {
        get
        {
            return _realStr;
        }
        set
        {
            // A null assignment is ignored, and an unchanged string does not trigger a rebuild.
            if (value == null)
            {
                return;
            }
            if (value != realStr)
            {
                _realStr = value;
                if (isEnable || canEditor)
                {
                    RefreshText();
                }
            }
        }
    }

    public int width
    {
        get { return _width; }
        private set
        {
            if (value != _width)
            {
                _width = value;
            }

        }
    }
    /// <summary>
    /// Distance from y = 0 down to the lowest bottom edge of any label or sprite placed in the last
    /// rebuild.
    /// </summary>
    public int height
    {
        get { return _height; }
        private set
        {
            if (value != _height)
            {
                _height = value;
            }

        }
    }

    public ModelType modelType
    {
        get { return _modelType; }
        set
        {
            if (value != _modelType)
            {
                _modelType = value;
                if (isEnable || canEditor)
                {
                    // Existing pooled widgets get the new pivot here; new ones take it from
                    // InitUILabelForThis and InitUISpriteForThis.
                    foreach (UILabel label in labelList)
                    {
                        if (modelType == ModelType.TopLeft)
                        {
                            label.pivot = UIWidget.Pivot.TopLeft;
                        }
                        else
                        {
                            label.pivot = UIWidget.Pivot.TopRight;
                        }
                    }
                    foreach (UISprite sprite in spriteList)
                    {
                        if (modelType == ModelType.TopLeft)
                        {
                            sprite.pivot = UIWidget.Pivot.TopLeft;
                        }
                        else
                        {
                            sprite.pivot = UIWidget.Pivot.TopRight;
                        }
                    }
                    RefreshText();
                }
            }
        }
    }

    public int maxWidth
    {
        get { return _maxWidth; }
        set
        {
            if (value < MIN_LINE)
            {
                return;
            }
            if (value != _maxWidth)
            {
                _maxWidth = value;
                if (isEnable || canEditor)
                {
                    RefreshText();
                }
            }
        }
    }

    public int fontSize
    {
        get { return _fontSize; }
        set
        {
            if (value < 1)
            {
                return;
            }
            if (value != _fontSize)
            {
                _fontSize = value;
                if (isEnable || canEditor)
                {
                    // The cached line height is reset and then taken from the last label after
                    // resizing, so wrapping uses the new size; effectDistance_ refreshes it the
                    // same way.
                    _labelHeight = 0;
                    foreach (UILabel label in labelList)
                    {
                        label.fontSize = _fontSize;
                        _labelHeight = label.height;
                    }
                    RefreshText();
                }
            }
        }
    }

    public UIFont nguiFont
    {
        get { return _nguiFont; }
        set
        {
            if (value != _nguiFont)
            {
                _nguiFont = value;
                if (isEnable || canEditor)
                {
                    foreach (UILabel label in labelList)
                    {
                        label.bitmapFont = _nguiFont;
                    }
                    RefreshText();
                }
            }
        }
    }

    public UIAtlas nguiAtlas
    {
        get { return _nguiAtlas; }
        set
        {
            if (value != _nguiAtlas)
            {
                _nguiAtlas = value;
                if (isEnable || canEditor)
                {
                    // Only existing sprites get the new atlas and no rebuild runs, so images
                    // InsertImage skipped for a missing atlas stay absent until the text is
                    // refreshed.
                    foreach (UISprite sprite in spriteList)
                    {
                        sprite.atlas = _nguiAtlas;
                    }
                }
            }
        }
    }

    public Color color
    {
        get { return _color; }
        set
        {
            if (value != _color)
            {
                _color = value;
                if (isEnable || canEditor)
                {
                    foreach (UILabel label in labelList)
                    {
                        label.color = _color;
                    }
                }
            }
        }
    }

    public int depth
    {
        get { return _depth; }
        set
        {
            if (value != _depth)
            {
                _depth = value;
                if (isEnable || canEditor)
                {
                    foreach (UILabel label in labelList)
                    {
                        label.depth = _depth;
                    }
                    foreach (UISprite sprite in spriteList)
                    {
                        sprite.depth = _depth;
                    }
                }
            }
        }
    }

    public int spacingY
    {
        get { return _spacingY; }
        set
        {
            if (value != _spacingY)
            {
                _spacingY = value;
                if (isEnable || canEditor)
                {
                    RefreshText();
                }
            }
        }
    }

    public bool useOutLine
    {
        get { return _useOutLine; }
        set
        {
            if (value != _useOutLine)
            {
                _useOutLine = value;
                if (isEnable || canEditor)
                {
                    foreach (UILabel label in labelList)
                    {
                        label.effectStyle = _useOutLine ? UILabel.Effect.Outline : UILabel.Effect.None;
                    }
                }
            }
        }
    }
    public int effectDistance_
    {
        get { return distanceX; }
        set
        {
            if (value < 1)
            {
                return;
            }
            if (value != distanceX)
            {
                distanceX = value;
                if (isEnable || canEditor)
                {
                    _labelHeight = 0;
                    foreach (UILabel label in labelList)
                    {
                        label.effectDistance = new Vector2(distanceX, distanceX);
                        _labelHeight = label.height;
                    }
                    RefreshText();
                }
            }
        }
    }

    public Color outlineColor
    {
        get { return _outlineColor; }
        set
        {
            if (value != _outlineColor)
            {
                _outlineColor = value;
                if (isEnable || canEditor)
                {
                    foreach (UILabel label in labelList)
                    {
                        label.effectColor = _outlineColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Line height for wrapping and image alignment: the cached value if nonzero, else the first
    /// pooled label's height (then cached), else fontSize while no label exists.
    /// </summary>
    private int labelHeight
    {
        get
        {
            if (_labelHeight == 0)
            {
                if (labelList.Count == 0)
                {
                    return fontSize;
                }
                else
                {
                    _labelHeight = labelList[0].height;
                    return _labelHeight;
                }

            }
            else
            {
                return _labelHeight;
            }
        }
    }

    /// <summary>
    /// Starts from an empty pool on every enable and lays out the text before isEnable lets setters
    /// rebuild on their own.
    /// </summary>
    private void OnEnable()
    {
        ClearList();
        RefreshText();
        isEnable = true;
    }
    /// <summary>
    /// Does nothing while nguiFont is null. isVirtual selects the left-anchored restart mode; only
    /// ChangeLine passes true.
    /// </summary>
    private void RefreshText(bool isVirtual = false)
    {
        if (nguiFont == null)
        {
            return;
        }
        InitProp();

        isVirtualLeft = isVirtual;
        // Reused widgets may still carry TopLeft pivots from an earlier restart, so a normal
        // right-anchored pass resets them.
        if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            foreach (UILabel label in labelList)
            {
                label.pivot = UIWidget.Pivot.TopRight;
            }
            foreach (UISprite sprite2 in spriteList)
            {
                sprite2.pivot = UIWidget.Pivot.TopRight;
            }
        }

        string pureStr = realStr.Replace(BBCODE_SIGN.ToString(), string.Empty);
        string emptyStr = realStr.Replace(BBCODE_SIGN.ToString(), string.Empty);
        // Matches NGUI color codes: [RRGGBBAA], [RRGGBB] and the closing [-].
        Regex regex = new Regex(@"(\[[0-9a-fA-F]{8}\])|(\[[0-9a-fA-F]{6}\])|(\[\-\])");
        bbCodeIndex = 0;
        isNeedAddBbCode = false;
        isAddComplete = true;
        bbCodeStrings = new List<string>();
        // Each match replaces the first remaining code in emptyStr with the placeholder and is
        // stored in order, so the Nth placeholder maps to bbCodeStrings[N-1]. Example:
        // ab[ff0000]cd[-]e becomes ab$cd$e with codes [ff0000] and [-].
        foreach (Match match in regex.Matches(pureStr))
        {
            isNeedAddBbCode = true;
            emptyStr = regex.Replace(emptyStr, BBCODE_SIGN.ToString(), 1);
            bbCodeStrings.Add(match.Value);
        }
        var charAry = emptyStr.ToCharArray();
        foreach (char item in charAry)
        {
            // False means a nested RefreshText has already rebuilt the layout, so this pass must
            // stop without touching it.
            if (!AddNewChar(item))
            {
                return;
            }
        }
        DisableUselessObj();

        // The last line never reaches ChangeLine, so its labels get their vertical offset here.
        foreach (var item2 in currentLineLabelList)
        {
            item2.localPosition -= new Vector3(0, currentLineLabelYOffset, 0);
        }
    }
    private void InitProp()
    {
        labelI = 0;
        spriteI = 0;

        width = 0;
        height = 0;
        currentLineWidth = 0;
        currentLabel = null;
        currentInputPos = Vector2.zero;
        currentLineLabelYOffset = 0;
        lastWidth = 0;
        isEscape = false;
        buffStr = string.Empty;
        // With the default offset of 0, labelHeight measures the line height again from the first
        // label.
        _labelHeight = offsetHeight;
        this.currentLineLabelList.Clear();
        this.rightTypeFirstLineList.Clear();
    }

    public void SetOffsetHeight(int val)
    {
        offsetHeight = val;
    }
    private bool AddNewChar(char c)
    {
        // The first mark closes the current label so the image starts at a fresh x; the second
        // mark inserts the collected name.
        if (c == ESCAPE_CHARACTER)
        {
            if (isEscape)
            {
                if (!InsertImage(buffStr))
                {
                    return false;
                }
                buffStr = string.Empty;
                isEscape = false;
            }
            else
            {
                CutLabel();
                isEscape = true;
            }
            return true;
        }
        if (isEscape)
        {
            buffStr += c;
            return true;
        }
        if (currentLabel == null)
        {
            currentLabel = GetOrCreateNewUILabel();
            currentLabel.text = string.Empty;
            // While a color code is still open (the last one applied was not [-]), a new label
            // repeats that code so the color carries across wraps and images; a placeholder skips
            // this because it appends its own code.
            if (c != BBCODE_SIGN && isNeedAddBbCode && !isAddComplete && bbCodeStrings.Count > bbCodeIndex - 1)
            {
                currentLabel.text += bbCodeStrings[bbCodeIndex - 1];
            }
            currentLabel.transform.localPosition = currentInputPos;
            if (isVirtualLeft)
            {
                // In the restart mode x is counted from -maxWidth, so the left-anchored block sits
                // in the maxWidth span left of the origin, where right-anchored text would be.
                currentLabel.transform.localPosition -= new Vector3(maxWidth, 0, 0);
            }
            currentLineLabelList.Add(currentLabel.transform);
            if (!isVirtualLeft && modelType == ModelType.TopRight)
            {
                rightTypeFirstLineList.Add(currentLabel.transform);
            }
            // y is negative downward, so -y plus the label height is this label's bottom; height
            // and the optional background grow to it.
            var heightB = (int)currentInputPos.y * -1 + currentLabel.height;
            if (heightB > height)
            {
                height = heightB;
                if (bg_ != null)
                {
                    bg_.height = height + addBgHight;
                }
            }
        }
        if (c == BBCODE_SIGN && isNeedAddBbCode)
        {
            // The placeholder appends the next stored code; isAddComplete then records whether the
            // code just applied closes the color.
            if (bbCodeStrings.Count > bbCodeIndex)
            {
                currentLabel.text += bbCodeStrings[bbCodeIndex];
                bbCodeIndex += 1;
            }
            if (bbCodeStrings[bbCodeIndex - 1] != "[-]")
            {
                isAddComplete = false;
            }
            else
            {
                isAddComplete = true;
            }
        }
        else
        {
            currentLabel.text += c;
        }
        // Growth of the label from this character, e.g. 40 wide before and 52 after gives addWidth
        // 12.
        int addWidth = (currentLabel.width - lastWidth);
        currentLineWidth += addWidth;
        if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            // The last entry is the item being filled, which grows leftward from x = 0 through its
            // TopRight pivot; everything before it moves left by the same amount.
            for (int i = 0; i < rightTypeFirstLineList.Count - 1; i++)
            {
                rightTypeFirstLineList[i].localPosition -= new Vector3(addWidth, 0, 0);
            }
        }
        if (currentLineWidth > width)
        {
            if (currentLineWidth > maxWidth)
            {
                width = maxWidth;
            }
            else
            {
                width = currentLineWidth;
            }
        }
        lastWidth = currentLabel.width;
        // Wraps when the line passes maxWidth, unless this character alone makes up the whole line
        // width, which keeps an over-wide character from wrapping forever. Example: maxWidth 200,
        // line at 195, a character adding 10 gives 205, so it is removed, the label is closed and
        // the character is added again on the next line.
        if (currentLineWidth > maxWidth && currentLineWidth > addWidth)
        {
            currentLabel.text = currentLabel.text.Substring(0, currentLabel.text.Length - 1);
            CutLabel();
            if (!ChangeLine())
            {
                return false;
            }
            AddNewChar(c);
        }

        return true;
    }



    /// <summary>
    /// Returns true when the image is placed or skipped, false when the layout was restarted by a
    /// nested RefreshText.
    /// </summary>
    private bool InsertImage(string imageName)
    {
        var nameAry = imageName.Split('@');
        // An unknown name or a missing atlas drops the image and layout goes on.
        if (nguiAtlas == null || nguiAtlas.GetSprite(nameAry[0]) == null)
        {
            return true;
        }
        var sprite = GetOrCreateNewUISprite();
        sprite.spriteName = nameAry[0];
        sprite.MakePixelPerfect();
        float temp;
        if (nameAry.Length > 1)
        {
            // The part after @ scales the pixel-perfect size, e.g. 40x40 with @1.5 becomes 60x60;
            // an unparsable scale leaves it unscaled.
            if (float.TryParse(nameAry[1], out temp))
            {
                sprite.width = (int)(sprite.width * temp);
                sprite.height = (int)(sprite.height * temp);
            }
        }
        if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            rightTypeFirstLineList.Add(sprite.transform);
        }
        // An image wider than a line widens maxWidth to its width and restarts the whole layout.
        if (sprite.width > maxWidth)
        {
            maxWidth = sprite.width;
            RefreshText();
            return false;
        }
        currentLineWidth += sprite.width;
        if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            for (int i = 0; i < rightTypeFirstLineList.Count - 1; i++)
            {
                rightTypeFirstLineList[i].localPosition -= new Vector3(sprite.width, 0, 0);
            }
        }
        if (currentLineWidth > maxWidth)
        {
            if (!ChangeLine())
            {
                return false;
            }
            // After the wrap the line restarts at 0, so its width is just this image.
            currentLineWidth += sprite.width;
        }
        if (currentLineWidth > width)
        {
            width = currentLineWidth;
        }
        sprite.transform.localPosition = currentInputPos;
        if (isVirtualLeft)
        {
            sprite.transform.localPosition -= new Vector3(maxWidth, 0, 0);
        }

        // Aligns bottoms: with labelHeight 25, a 40-high sprite raises the line's text offset to
        // at least 15 so the text later moves down 15, while a 20-high sprite is moved down 5 at
        // once.
        int heightDif = sprite.height - labelHeight;

        if (heightDif >= 0)
        {
            currentLineLabelYOffset = Math.Max(currentLineLabelYOffset, heightDif);
        }
        else
        {
            sprite.transform.localPosition += new Vector3(0, heightDif, 0);
        }
        var heightB = (int)sprite.transform.localPosition.y * -1 + sprite.height;
        if (heightB > height)
        {
            height = heightB;
            if (bg_ != null)
            {
                bg_.height = height + addBgHight;
            }
        }

        // Advances x past the image: rightward in the restart mode, not at all on a right-anchored
        // single line (earlier items were shifted instead), and by modelType times the width
        // otherwise, where only TopLeft (1) can reach that branch.
        if (isVirtualLeft)
        {
            currentInputPos.x += sprite.width;
        }
        else if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            currentInputPos.x = 0;
        }
        else
        {
            currentInputPos.x += (int)modelType * sprite.width;
        }
        return true;
    }
    /// <summary>
    /// Right-anchored text never builds a second line directly: all pivots switch to TopLeft and
    /// the layout restarts in the left-anchored mode, returning false so callers stop.
    /// </summary>
    private bool ChangeLine()
    {
        if (modelType == ModelType.TopRight && !isVirtualLeft)
        {
            foreach (UILabel label in labelList)
            {
                label.pivot = UIWidget.Pivot.TopLeft;
            }
            foreach (UISprite sprite in spriteList)
            {
                sprite.pivot = UIWidget.Pivot.TopLeft;
            }
            RefreshText(true);
            return false;
        }

        currentLineWidth = 0;
        currentInputPos.x = 0;
        // Steps down by line height, the line's image overhang and spacingY, e.g. 25 + 15 + 0 =
        // 40.
        currentInputPos.y -= (labelHeight + currentLineLabelYOffset + spacingY);
        foreach (var item in currentLineLabelList)
        {
            item.localPosition -= new Vector3(0, currentLineLabelYOffset, 0);
        }
        currentLineLabelYOffset = 0;
        currentLineLabelList.Clear();
        return true;
    }

    private void CutLabel()
    {
        if (currentLabel == null)
        {
            return;
        }
        // Same x advance rule as at the end of InsertImage, applied to the finished label.
        if (isVirtualLeft)
        {
            currentInputPos.x += currentLabel.width;
        }
        else if (!isVirtualLeft && modelType == ModelType.TopRight)
        {
            currentInputPos.x = 0;
        }
        else
        {
            currentInputPos.x += (int)modelType * currentLabel.width;
        }
        currentLabel = null;
        // The next label's growth is then counted from zero.
        lastWidth = 0;
    }

    private void DisableUselessObj()
    {
        for (var i = spriteI; i < spriteList.Count; i++)
        {
            spriteList[i].enabled = false;
        }
        for (var i = labelI; i < labelList.Count; i++)
        {
            labelList[i].enabled = false;
        }
    }

    private UISprite GetOrCreateNewUISprite()
    {
        // Post-increments the cursor, so each call hands out the next pooled sprite, re-enabled,
        // or creates and pools a new child once the pool runs out.
        var spriteRef = spriteI++;
        if (spriteRef < spriteList.Count)
        {
            var item = spriteList[spriteRef];
            item.enabled = true;
            return item;
        }
        var obj = CreateNewObj();
        var uiSprite = obj.AddComponent<UISprite>();
        InitUISpriteForThis(uiSprite);
        spriteList.Add(uiSprite);
        return uiSprite;
    }
    private UILabel GetOrCreateNewUILabel()
    {
        // Same pooling as GetOrCreateNewUISprite; AddNewChar clears a reused label's text before
        // filling it.
        var labelRef = labelI++;
        if (labelRef < labelList.Count)
        {
            var item = labelList[labelRef];
            item.enabled = true;
            return item;
        }
        var obj = CreateNewObj();
        var uiLabel = obj.AddComponent<UILabel>();
        InitUILabelForThis(uiLabel);
        labelList.Add(uiLabel);
        return uiLabel;
    }
    /// <summary>
    /// Places the child at the local origin with unit scale and no rotation, so positions set later
    /// are in this object's space.
    /// </summary>
    private GameObject CreateNewObj()
    {
        GameObject obj = new GameObject();
        obj.transform.SetParent(this.transform);
        obj.transform.localPosition = Vector3.zero;
        obj.transform.localScale = new Vector3(1, 1, 1);
        obj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        return obj;
    }
    private void InitUILabelForThis(UILabel label)
    {
        label.bitmapFont = nguiFont;
        label.fontSize = fontSize;
        // ResizeFreely lets the label size follow its text, which the per-character width
        // measurement in AddNewChar depends on.
        label.overflowMethod = UILabel.Overflow.ResizeFreely;
        label.color = color;
        label.supportEncoding = false;
        label.depth = depth;
        label.effectStyle = useOutLine ? UILabel.Effect.Outline : UILabel.Effect.None;
        label.effectDistance = new Vector2(distanceX, distanceX);
        label.effectColor = outlineColor;
        // supportEncoding ends up true, so the color codes AddNewChar writes into the text take
        // effect.
        label.supportEncoding = true;
        if (modelType == ModelType.TopLeft || isVirtualLeft)
        {
            label.pivot = UIWidget.Pivot.TopLeft;
        }
        else if (!isVirtualLeft)
        {
            label.pivot = UIWidget.Pivot.TopRight;
        }
    }
    private void InitUISpriteForThis(UISprite sprite)
    {
        sprite.atlas = nguiAtlas;
        sprite.depth = depth;
        if (modelType == ModelType.TopLeft || isVirtualLeft)
        {
            sprite.pivot = UIWidget.Pivot.TopLeft;
        }
        else if (!isVirtualLeft)
        {
            sprite.pivot = UIWidget.Pivot.TopRight;
        }
    }
    /// <summary>
    /// The values act as a sign multiplier for x advances.
    /// </summary>
    public enum ModelType
    {
        TopLeft = 1,
        TopRight = -1
    }
    /// <summary>
    /// Forgets all pooled widgets and clears this object's children, so the next rebuild creates
    /// fresh ones.
    /// </summary>
    public void ClearList()
    {
        spriteList.Clear();
        labelList.Clear();
        NGUIUtility.ClearChildren(this.gameObject, 0);
    }
    //定义格式为（#icon1#aa#bb#icon2@1.5#aa）
    //1.图标名本身带得是左对齐的，所以插入元素时应先算出其大小
    //2.文本与图标共行，文本需平衡底部
    //3.左右混合时，新增图标需补位给上一图标（应从第二个图标开始）

    public int addBgHight = 0;
    /// <summary>
    /// Optional background kept at the content height plus addBgHight whenever height grows.
    /// </summary>
    public UISprite bg_;
    /// <summary>
    /// Color codes taken out of the text, in order; bbCodeIndex points to the next one a
    /// placeholder will append.
    /// </summary>
    List<string> bbCodeStrings = new List<string>();
    int bbCodeIndex = 0;
    /// <summary>
    /// True when the text had any color code; isAddComplete stays false while the last applied code
    /// is not [-].
    /// </summary>
    bool isNeedAddBbCode = false;
    private bool isAddComplete = true;
}
