/*
 * Renders a string that mixes plain text and face codes as separate NGUI labels under mountObj,
 * wrapping them into lines no wider than MaxLineLength. Setting text runs Reset, which destroys
 * the previous child labels. It then runs ParseSymbol, which splits the string into text and face
 * items and feeds each through Add to assign its line. Last it runs ShowSymbol, which clones preLb
 * or preFc for each item and positions it by line. Widths come from two hidden measuring labels
 * that Init clones into staticObj: one measures unwrapped text, the other clamps text to the space
 * left on a line. When IsCenter is set, mountObj is shifted so the block is centered on this
 * object, and a coroutine repeats that centering later.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// 封装表情和文字的UILabel
/// </summary>
[ExecuteInEditMode]
public class BJLabel : MonoBehaviour
{
    /// <summary>
    /// Both measuring labels are static and shared by all BJLabel instances; each label takes its
    /// own back when its text is set. LabelType reads TEMP_LB, so Init must run before any text is
    /// parsed.
    /// </summary>
    public static UILabel TEMP_LB;
    public static UILabel CLAMP_LB;

    /// <summary>
    /// Source string; Init applies it through the text setter when it is non-empty, and Reset
    /// clears it.
    /// </summary>
    public string content;
    public int depth = 0;
    
    public bool IsOutline;
    public Vector2 outlineDis;
    public Color outlineColor;
    public bool bReset;
    public GameObject mountObj;
    public GameObject staticObj;

    public GameObject preLb;
    public GameObject preFc;

    public Color frontColor = Color.white;
    public int lbSize = 24;
    public int faceSize = 24;

    /// <summary>
    /// Maximum width of one line, in the same units as the measured label widths; also the starting
    /// width of the clamping label.
    /// </summary>
    public int MaxLineLength = 50;

    private string text_;
    private Color color_;
    private float alpha_;
    public bool IsCenter = true;
    /// <summary>
    /// Running width of the current line, compared against MaxLineLength in Add to detect overflow.
    /// </summary>
    private int curLineLength_ = 0;
    /// <summary>
    /// Width already committed to the current line; Add uses it to narrow the clamp label to the
    /// space that remains.
    /// </summary>
    private int curUsedLineLength_ = 0;
    /// <summary>
    /// Zero-based line index given to the next item; ShowSymbol turns it into a y offset.
    /// </summary>
    private int curLineCount_ = 0;
    /// <summary>
    /// Row height used for vertical spacing and centering: the larger of lbSize and faceSize during
    /// layout, then lbSize alone if no face was placed.
    /// </summary>
    private int lineSize_ = 0;
    /// <summary>
    /// Parsed items in display order, filled by Add and consumed by ShowSymbol.
    /// </summary>
    private List<LabelType> list_ = new List<LabelType>();
    /// <summary>
    /// This instance's own measuring labels, kept so the text setter can put them back into the
    /// shared statics.
    /// </summary>
    private UILabel tempLb_;
    private UILabel clampLb_;

    #region 编辑时功能
    /// <summary>
    /// 组件参数改变时刷新组件
    /// 帮助编辑时实时预览
    /// </summary>
    [ContextMenu("Refresh")]
    public void Refresh()
    {
        // Clears generated and measuring labels before Init clones new ones, so repeated refreshes
        // do not pile up children; bReset asks Update to re-center on the next frame.
        BJUtility.PurgeChildren(mountObj, true, true);
        BJUtility.PurgeChildren(staticObj, true, true);
        Init();
        this.bReset = true;
    }

    private void Awake()
    {

        // Both branches purge existing children under mountObj and staticObj before Init creates
        // new ones; only the first argument passed to PurgeChildren differs between edit mode and
        // play mode.
        if (!Application.isPlaying)
        {
            //编辑时执行
            BJUtility.PurgeChildren(mountObj, true, true);
            BJUtility.PurgeChildren(staticObj, true, true);
        }
        else
        {
            BJUtility.PurgeChildren(mountObj, false, true);
            BJUtility.PurgeChildren(staticObj, false, true);
        }
        Init();
    }
    #endregion

    private void Init()
    {

        // The templates stay inactive so they never render themselves; ShowSymbol activates them
        // only while cloning. preLb and preFc must be assigned, since both are dereferenced here.
        preLb.gameObject.SetActive(false);
        preFc.active = false;
        UILabel preLabel_ = preLb.GetComponent<UILabel>();
        UILabel preFc1_ = preFc.GetComponent<UILabel>();

        // Style goes on the templates, so every clone made later, including both measuring labels,
        // inherits font size, color, outline and depth.
        preLabel_.fontSize = lbSize;
        preLabel_.height = lbSize;
        preLabel_.color = frontColor;
        preLabel_.effectStyle = IsOutline ? UILabel.Effect.Outline : UILabel.Effect.None;
        preLabel_.effectColor = outlineColor;
        preLabel_.effectDistance = outlineDis;
        preLabel_.depth = depth;

        preFc1_.fontSize = faceSize;
        preFc1_.height = faceSize;
        preFc1_.depth = depth;

        // The measuring labels must exist before the text is set, because LabelType and Add read
        // TEMP_LB and CLAMP_LB.
        AddTempLb();
        AddClampLb();


        if (!string.IsNullOrEmpty(content))
        {
            text = content;         
        }

        // Set after the text because the text setter's Reset sets color_ to white and alpha_ to 0.
        color_ = frontColor;
        alpha_ = frontColor.a;
    }

    /// <summary>
    /// 添加临时label ，用来算宽度
    /// </summary>
    private void AddTempLb()
    {
        // Cloned from preLb so measured widths use the same font and size as the displayed text;
        // the static is overwritten by whichever instance ran Init last.
        GameObject lb_ = (GameObject)NGUITools.AddChild(staticObj, preLb);
        TEMP_LB = lb_.GetComponent<UILabel>();
        tempLb_ = TEMP_LB;
        TEMP_LB.gameObject.gameObject.SetActive(true);
    }

    private void AddClampLb()
    {
        GameObject lb_ = (GameObject)NGUITools.AddChild(staticObj, preLb);
        CLAMP_LB= lb_.GetComponent<UILabel>();
        clampLb_ = CLAMP_LB;
        CLAMP_LB.gameObject.gameObject.SetActive(true);
        CLAMP_LB.gameObject.name = "clampLB";
        // ClampContent with a fixed width makes processedText hold only the part of a string that
        // fits; Add narrows the width to the space left on the line before each use.
        CLAMP_LB.overflowMethod = UILabel.Overflow.ClampContent;
        CLAMP_LB.width = MaxLineLength;
    }
  


    /// <summary>
    /// 内容变化
    /// </summary>
    public string text
    {
        get { return text_; }
        set 
        {
            // Reset clears the previous children and line counters, so each assignment lays out
            // from scratch.
            Reset();
            // Another BJLabel's Init may have replaced the shared measuring labels, so this
            // instance's own pair is restored before any measuring happens.
            if (tempLb_ != null && clampLb_ != null)
            {
                TEMP_LB = tempLb_;
                CLAMP_LB = clampLb_;
            }
            content = value;
            text_ = value;
            ParseSymbol(value);
            ShowSymbol(list_);
        }
    }

    public Color color
    {
        get { return color_; }

        set
        {
            color_ = value;
            // The labels already generated are recolored directly; frontColor is updated too so
            // the templates pick it up on the next Init or Refresh.
            frontColor = color_;
            UILabel[] labels_ = mountObj.GetComponentsInChildren<UILabel>();

            foreach (UILabel lb in labels_)
            {
                lb.color = color_;
            }         
        }
    }

    public float alpha
    {
        get { return alpha_; }

        set
        {
            alpha_ = value;
            // Only the alpha of frontColor changes; each existing label under mountObj gets the
            // new alpha directly.
            frontColor.a = alpha_;
            UILabel[] labels_ = mountObj.GetComponentsInChildren<UILabel>();
            foreach (UILabel lb in labels_)
            {
                lb.alpha = alpha_;
            }
        }
    }

    /// <summary>
    /// 重置内容
    /// </summary>
    private void Reset()
    {
        this.curLineLength_ = 0;
        this.curUsedLineLength_ = 0;
        this.curLineCount_ = 0;
        this.content = string.Empty;
        this.text_ = string.Empty;           
        this.color_ = Color.white;
        this.alpha_ = 0;

        UILabel[] labels_ = mountObj.GetComponentsInChildren<UILabel>();
        foreach (UILabel lb in labels_)
        {
            // Outside play mode Destroy cannot be used, so labels go at once. In play mode Destroy
            // takes effect only at frame end, so each label is detached first to keep it out of
            // the bounds that ShowSymbol measures in the same frame.
            if (!Application.isPlaying)
            {
                DestroyImmediate(lb.gameObject);
            }
            else
            {
                lb.transform.parent = null;
                Destroy(lb.gameObject);
            }
        }

        this.list_.Clear();
    }

    /// <summary>
    /// 解析含有表情符号的文本
    /// </summary>
    /// <param name="value"></param>
    private void ParseSymbol(string value)
    {
        // Null or empty input adds no items, so ShowSymbol lays out nothing.
        if (string.IsNullOrEmpty(value))
        {
            return;
        }
        int index_ = 0;
        int leftIndex_ = 0;
        string leftStr_ = string.Empty;

        string rightStr_ = value;
        // Matches a slash, one or more digits and a vertical bar; each match is a face item. For
        // "hi/12|there" the items are Text "hi", Face "/12|" and Text "there".
        string datPaten_ = @"\/\d\d*\|";
        MatchCollection matches_ = Regex.Matches(value, datPaten_);
        if (matches_.Count > 0)
        {
            string key_;
            foreach (Match s in matches_)
            {
                key_ = s.Value;
                // Each match is searched again in the unconsumed remainder; everything before it
                // becomes a text item, and the remainder then starts after the match.
                index_ = rightStr_.IndexOf(key_);
                leftIndex_ = index_ + key_.Length;
                if (index_ > -1)
                {
                    leftStr_ = rightStr_.Substring(0, index_);
                    if (!string.IsNullOrEmpty(leftStr_))
                    {
                        this.Add(new LabelType(leftStr_, InfoType.Text, lbSize));
                    }
                    if (!string.IsNullOrEmpty(key_))
                    {
                        this.Add(new LabelType(key_, InfoType.Face, faceSize));
                    }
                    rightStr_ = rightStr_.Substring(leftIndex_);
                }
            }

            // Text after the last face code becomes the final item.
            if (!string.IsNullOrEmpty(rightStr_))
            {
                this.Add(new LabelType(rightStr_, InfoType.Text, lbSize));
            }
        }
        else
        {
            // Without any face code the whole string is one text item, which Add may still split
            // across lines.
            this.Add(new LabelType(rightStr_, InfoType.Text, lbSize));
        }
    }

    /// <summary>
    /// 显示已经解析的表情
    /// </summary>
    /// <param name="list"></param>
    private void ShowSymbol(List<LabelType> list)
    {
        lineSize_ = Mathf.Max(lbSize, faceSize);
        // Templates are activated during cloning so the clones come out active, and are
        // deactivated again after the loop.
        preLb.gameObject.SetActive(true);
        preFc.active = true;

        int curLineIndex_ = 0;
        int tmpCountIndex_ = 0;
        bool bFace_ = false;
        foreach (LabelType info in list)
        {
            // The x offset restarts at zero whenever an item begins a new line.
            if (info.lineCount != tmpCountIndex_)
            {
                curLineIndex_ = 0;
                tmpCountIndex_ = info.lineCount;
            }         
            switch(info.type)
            {
                case InfoType.Text:
                    GameObject preLbObj_ = (GameObject)NGUITools.AddChild(mountObj, preLb);
                    preLbObj_.GetComponent<UILabel>().text = info.info;
                    preLbObj_.GetComponent<UILabel>().width = info.length;
                    // Items sit side by side, using their length both as width and as horizontal
                    // step; each line moves down by lineSize_.
                    preLbObj_.transform.localPosition = new Vector3(curLineIndex_, -info.lineCount * lineSize_, 0);
                    break;
                case InfoType.Face:
                    bFace_ = true;
                    GameObject preFc1Ojb_ = (GameObject)NGUITools.AddChild(mountObj, preFc);
                    preFc1Ojb_.GetComponent<UILabel>().text = info.info;
                    preFc1Ojb_.GetComponent<UILabel>().width = info.length;
                    preFc1Ojb_.transform.localPosition = new Vector3(curLineIndex_, -info.lineCount * lineSize_, 0);
                    break;
            }
            curLineIndex_ += info.length;
        }
        preLb.gameObject.SetActive(false);
        preFc.active = false;

        // With no face placed, the row height used for centering falls back to the text size.
        lineSize_ = bFace_ ? lineSize_ : lbSize;

        // Measuring labels are hidden once layout is done; LabelType reactivates TEMP_LB only
        // outside play mode.
        if (TEMP_LB != null)
        {
            TEMP_LB.gameObject.SetActive(false);
        }

        if (CLAMP_LB != null)
        {
            CLAMP_LB.gameObject.SetActive(false);
        }

        if (IsCenter)
        {
            Bounds lbBound_ = NGUIMath.CalculateRelativeWidgetBounds(base.gameObject.transform, mountObj.transform, true, true);
            // Centers the block: bounds 200 wide and 48 high with lineSize_ 24 move mountObj to
            // (-100, 12). lineSize_ / 2 is integer division, so a size of 25 gives 12.
            mountObj.transform.localPosition = new Vector3(-lbBound_.size.x / 2, lbBound_.size.y / 2 - lineSize_ / 2, 0);


        }

        // Centering is tried again in a coroutine because this first calculation can leave
        // mountObj at x 0.
        StartCoroutine(DelayCenterAgain());
    }

    /// <summary>
    /// 判断是不是第一次打开面板 label是空的
    /// </summary>
    /// <returns></returns>
    private IEnumerator DelayCenterAgain()
    {
        // Loops while mountObj still sits at x 0 and there is text, waiting one frame per pass
        // (yielding an int only skips a frame) and recomputing the centered position; a non-zero
        // width moves x and ends the loop.
        while (mountObj.transform.localPosition.x == 0 && !string.IsNullOrEmpty(this.text))
        {
            yield return 5;
            if (IsCenter)
            {
                Bounds lbBound_ = NGUIMath.CalculateRelativeWidgetBounds(base.gameObject.transform, mountObj.transform, true, true);
                mountObj.transform.localPosition = new Vector3(-lbBound_.size.x / 2, lbBound_.size.y / 2 - lineSize_ / 2, 0);
            }
        }     
    }

    private void Update()
    {
        // Set by Refresh; re-centers once on the next frame regardless of IsCenter, then clears
        // the flag.
        if (bReset)
        {
            Bounds lbBound_ = NGUIMath.CalculateRelativeWidgetBounds(this.gameObject.transform, mountObj.transform, true, true);
            mountObj.transform.localPosition = new Vector3(-lbBound_.size.x / 2, lbBound_.size.y / 2 - lineSize_ / 2, 0);

            bReset = false;
        }
    }

    /// <summary>
    /// 一个一个添加 同时设置是否有换行符
    /// </summary>
    /// <param name="lb"></param>
    private void Add(LabelType lb)
    {
        // Width is accumulated first so the check includes this item. Example: MaxLineLength 50, a
        // line holding 30 and an item 40 wide give 70 and beyondIndex_ 20, so the item overflows.
        this.curLineLength_ += lb.length;
        string info = lb.info;
        int beyondIndex_ = this.curLineLength_ - MaxLineLength;
        if (beyondIndex_ > 0)
        {
            this.curLineLength_ = 0;
            if (lb.type == InfoType.Text)
            {
                // Text overflow: the clamp label is narrowed to the unused width, 20 in the
                // example, and its processedText is the leading part that fits. That part stays on
                // the current line, and assigning info recomputes its length as character count
                // times lbSize.
                CLAMP_LB.width = MaxLineLength - this.curUsedLineLength_;
                CLAMP_LB.text = info;
                string clampText = CLAMP_LB.processedText;
                lb.info = clampText;
                lb.lineCount = this.curLineCount_;
                this.list_.Add(lb);
                this.curLineCount_++;
                this.curUsedLineLength_ = 0;
                // The rest of the string is added recursively as a new item on the next line,
                // where it may split again.
                string str = info.Substring(clampText.Length, info.Length - clampText.Length);
                LabelType lb1 = new LabelType(str, InfoType.Text, this.lbSize);
                lb1.lineCount = this.curLineCount_;
                this.Add(lb1);           
            }
            else
            {
                // A face is never split: it moves whole to the next line and starts that line's
                // width.
                this.curLineCount_++;
                lb.lineCount = this.curLineCount_;
                this.curLineLength_ += lb.length;
                this.curUsedLineLength_ = lb.length;
                this.list_.Add(lb);
            }

            return;
        }

        // No overflow: the item joins the current line.
        this.curUsedLineLength_ += lb.length;
        lb.lineCount = this.curLineCount_;
        this.list_.Add(lb);
    }
    
    /// <summary>
    /// One parsed item: its string, kind, display width (length), size per cell and line index.
    /// </summary>
    private class LabelType
    {
        public string info_;
    
        public InfoType type;
        public int length;
        public int cellLength;
        public int lineCount;

        public LabelType(string text, InfoType tp, int celllg)
        {
            // info is assigned before type and cellLength, so the setter runs with the default
            // type Text and cellLength 0; the lines below then set the real length.
            info = text;
            type = tp;
            cellLength = celllg;
            if (tp == InfoType.Text)
            {
                if (!Application.isPlaying)
                {
                    BJLabel.TEMP_LB.gameObject.gameObject.SetActive(true);               
                }
                // Text length is the width the measuring label reports for this string, so Init
                // must have created TEMP_LB first.
                TEMP_LB.text = text;
                length = TEMP_LB.width;
                         
            }
            else
            {
                length = cellLength;
            }
        }
        public string info
        {
            get 
            {
                return info_; 
            }
            set
            {
                info_ = value;
                if (type == InfoType.Text)
                {
                    // Later assignments, as in Add, estimate width as characters times cellLength
                    // instead of measuring; 5 characters at size 24 give 120.
                    length = info_.Length * cellLength; 
                }
                else
                {
                    length = cellLength;
                }
            }
        }
    }
    private enum InfoType
    {
        Text = 0,
        Face = 1,
    }
    
}
