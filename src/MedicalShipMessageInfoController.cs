/*
 * Runs a paged help popup. Page 1 is the home page; pages 2 to 6 show a message page whose title,
 * text and two textures are chosen by the page number. InitMessage fills the home texts, builds
 * six page dots and wires the close and arrow buttons. The arrow handlers move index by one step
 * and recolor the dots so that only the current page's dot is blue.
 */
using UnityEngine;

/// <summary>
/// 说明界面
/// </summary>
public class MedicalShipMessageInfoController : MonoBehaviour
{
    public UILabel title;
    public GameObject closeBtn;
    public UIGrid messageGrid;
    public UILabel messageLabel_1;
    public UILabel messageLabel_2;
    public UILabel messageLabel_3;

    public GameObject leftBtn;
    public GameObject rightBtn;
    public GameObject homePage;
    public GameObject messagePage;
    public UITexture leftSprite;
    public UITexture rightSprite;
    public UILabel messagePageLabel;

    public UIGrid pageGrid;
    public GameObject pagePre;
    /// <summary>
    /// Current page, from 1 (home) up to 6; the title and info text keys use it as their suffix.
    /// </summary>
    public int index = 1;

    /// <summary>
    /// One dot per page; dot i-1 marks page i.
    /// </summary>
    private GameObject[] pre = new GameObject[6];

    public void InitMessage()
    {
        homePage.SetActive(true);
        messagePage.SetActive(false);
        this.title.text = LanguageManager.GetInstance().GetText("medicalship_message_title_" + this.index);
        this.messageLabel_1.text = LanguageManager.GetInstance().GetText("medicalship_homepage_1");
        this.messageLabel_2.text = LanguageManager.GetInstance().GetText("medicalship_homepage_2");
        this.messageLabel_3.text = LanguageManager.GetInstance().GetText("medicalship_homepage_3");
        
        for (int i = 0; i < pre.Length; i++)
        {
            // The clones are made while pagePre is still active, so they stay visible after the
            // template is hidden below.
            pre[i] = GameObject.Instantiate(pagePre,pageGrid.transform);
        }

        for (int i = 0; i <= pre.Length-1; i++)
        {
            if (i == 0)
            {
                pre[0].GetComponent<UISprite>().spriteName = "Page-blue";
            }
            else
            {
                pre[i].GetComponent<UISprite>().spriteName = "Page-gray";
            }
        }
        pagePre.SetActive(false);
        // Lays the six dots out in grid order.
        pageGrid.Reposition();

        UIEventListener.Get(this.closeBtn).onClick = this.OnClose;
        UIEventListener.Get(this.leftBtn).onClick = this.OnGetLeftPage;
        UIEventListener.Get(this.rightBtn).onClick = this.OnGetRightPage;
    }

    void OnGetRightPage(GameObject go)
    {
        homePage.SetActive(false);
        messagePage.SetActive(true);
        // Going forward always leaves the home page; on page 6 it stops after that switch and
        // changes nothing else.
        if (index == 6)
        {
            return;
        }
        index++;

        for (int i = 2; i <= 6; i++)
        {
            if (index == i)
            {
                this.title.text = LanguageManager.GetInstance().GetText("medicalship_message_title_" + index);
                // Page i loads textures named after i - 1. Going to page 3 loads "GUI/texture/2"
                // and "GUI/texture/2-1" and turns dot 2 blue.
                leftSprite.mainTexture = Resources.Load<Texture>("GUI/texture/" + (i - 1));
                rightSprite.mainTexture = Resources.Load<Texture>("GUI/texture/" + (i - 1) + "-1");
                messagePageLabel.text = LanguageManager.GetInstance().GetText("medicalship_message_info_" + index);
                for (int j = 0; j < pre.Length; j++)
                {
                    if (j == i-1)
                    {
                        pre[j].GetComponent<UISprite>().spriteName = "Page-blue";
                    }
                    else
                    {
                        pre[j].GetComponent<UISprite>().spriteName = "Page-gray";
                    }
                }
            }
        }
    }

    void OnGetLeftPage(GameObject go)
    {
        // Going back from home only shows the home page and its dot again.
        if (index == 1)
        {
            homePage.SetActive(true);
            messagePage.SetActive(false);
            pre[0].GetComponent<UISprite>().spriteName = "Page-blue";
            return;
        }
        index--;
        // On stepping back to home, only dots 0 and 1 need updating, since page 2 was the page
        // just left.
        if (index == 1)
        {
            homePage.SetActive(true);
            messagePage.SetActive(false);
            pre[0].GetComponent<UISprite>().spriteName = "Page-blue";
            pre[1].GetComponent<UISprite>().spriteName = "Page-gray";
            this.title.text = LanguageManager.GetInstance().GetText("medicalship_message_title_" + index);
            return;
        }
        for (int i = 2; i <= 6; i++)
        {
            if (index == i)
            {
                this.title.text = LanguageManager.GetInstance().GetText("medicalship_message_title_" + index);
                leftSprite.mainTexture = Resources.Load<Texture>("GUI/texture/" + (i - 1));
                rightSprite.mainTexture = Resources.Load<Texture>("GUI/texture/" + (i - 1) + "-1");
                messagePageLabel.text = LanguageManager.GetInstance().GetText("medicalship_message_info_" + index);
                for (int j = 0; j <= pre.Length-1; j++)
                {
                    if (j == i - 1)
                    {
                        pre[j].GetComponent<UISprite>().spriteName = "Page-blue";
                    }
                    else
                    {
                        pre[j].GetComponent<UISprite>().spriteName = "Page-gray";
                    }
                }
            }
        }
    }
    private void OnClose(GameObject go)
    {
        // Closing is handed to the UIComponent on the same object.
        this.GetComponent<UIComponent>().End();
    }
}
