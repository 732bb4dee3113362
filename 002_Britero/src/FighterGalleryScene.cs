/*
 * Gallery of every fighter type, grouped into four series and laid out in a horizontally scrolling
 * grid of three rows. Each toggle maps to a series from 0 to 3 and calls ChangeList, which
 * rebuilds only when the series differs from m_currentListSeries; -1 is set to force a rebuild.
 * FillFighterList makes dummy fighters from the fighter type table, sorts them and gives their
 * positions to a DynamicList, which calls CreateFighterUICell to build each cell. The shared
 * LoginBg scene is hidden and shown together with this scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LitJson;
using Britero;

public class FighterGalleryScene : Scene
{
    Toggle m_toggleChina;
    Toggle m_toggleUsa;
    Toggle m_toggleRussia;
    Toggle m_toggleUnited;
    
    Text m_strChina;
    Text m_strUsa;
    Text m_strRussia;
    Text m_strUnited;
    
    ScrollRect m_scrollRect;
    GameObject m_panDowniconRight;
    GameObject m_panDowniconLeft;
    
    /// <summary>
    /// Series currently listed, or -1 to make the next ChangeList rebuild even for the same series.
    /// </summary>
    int m_currentListSeries;
    
    /// <summary>
    /// Shared background kept so it can be hidden and shown with this scene in OnLostTop and
    /// OnBecomeTop.
    /// </summary>
    Scene m_bgScene;
    
    DynamicList m_contentList = new DynamicList();
    
    public FighterGalleryScene()
        : base()  {
        this.CacheGroupName = "fighter";
    }
    
    public override GameObject Create() {
        CreateFromPrefab(Game.Instance.CanvasObject, "UI/Fighter/fighter_gallery_list");
        
        m_toggleChina = FindChildObject("toggle_china").GetComponent<Toggle>();
        AddToggleAction(m_toggleChina, OnToggleChina);
        m_strChina = FindChildObject("str_china").GetComponent<Text>();

        m_toggleUsa = FindChildObject("toggle_usa").GetComponent<Toggle>();
        AddToggleAction(m_toggleUsa, OnToggleUSA);
        m_strUsa = FindChildObject("str_usa").GetComponent<Text>();

        m_toggleRussia = FindChildObject("toggle_russia").GetComponent<Toggle>();
        AddToggleAction(m_toggleRussia, OnToggleRussia);
        m_strRussia = FindChildObject("str_russia").GetComponent<Text>();

        m_toggleUnited = FindChildObject("toggle_united").GetComponent<Toggle>();
        AddToggleAction(m_toggleUnited, OnToggleUN);
        m_strUnited = FindChildObject("str_united").GetComponent<Text>();
        

        m_panDowniconRight = FindChildObject("pan_downicon_right");
        m_panDowniconLeft = FindChildObject("pan_downicon_left");
        
        m_scrollRect = FindChildObject("scroll_view").GetComponent<ScrollRect>();
        m_contentList.SetScrollRect(m_scrollRect);

        // Shows the scroll hint arrows; data.x is the normalized horizontal scroll position, 0 at
        // the left end and 1 at the right.
        m_contentList.ValueChangedFunc = delegate(Vector2 data) {
            RectTransform content = m_scrollRect.content;
            RectTransform viewPort = (RectTransform)(m_scrollRect.transform);
            // When all content fits in the viewport there is nothing to scroll to, so both arrows
            // are hidden.
            if (content.rect.width <= viewPort.rect.width) {
                m_panDowniconRight.SetActive(false);
                m_panDowniconLeft.SetActive(false);
            } else {
                // The small margins keep an arrow from flickering when the position stops just
                // short of 0 or 1.
                m_panDowniconRight.SetActive(data.x < 0.999);
                m_panDowniconLeft.SetActive(data.x > 0.001);
            }
        };
        
        AddButtonAction("btn_back", delegate {
            SceneManager.Instance.GoBack();
        });
        
        return RootObject;
    }


    public override void Enter(string option, Dictionary<string, object> data) {
        base.Enter(option, data);
        
        SceneManager.Instance.AddSharedScene("TopBlackBg");
        m_bgScene = SceneManager.Instance.AddSharedScene("LoginBg");
        SceneManager.Instance.AddSharedScene("TopInfoBar");
        
        // Reset so the China list is rebuilt on every entry.
        m_currentListSeries = -1;
        // Invoked by hand because setting isOn to a value it already has does not raise
        // onValueChanged; a second event from the next line finds series 0 already loaded and does
        // nothing.
        m_toggleChina.onValueChanged.Invoke(true);
        m_toggleChina.isOn = true;
        
    }
    
    
    public override void Exit() {
        act.SetTrigger("out");
    }

    public override void DidIn() {
       
    }


    /// <summary>
    /// Cells are unloaded once the scene has finished leaving.
    /// </summary>
    public override void DidOut() {
        Hide();
        UnloadList();
        
    }

    /// <summary>
    /// Only a hide request hides this scene and its background; otherwise both stay visible under
    /// the new top scene.
    /// </summary>
    public override void OnLostTop(bool isHide) {
        if(isHide) {
            RootObject.SetActive(false);
            m_bgScene.RootObject.SetActive(false);
        }
    }
    
    public override void OnBecomeTop(bool needRefresh) {
        RootObject.SetActive(true);
        m_bgScene.RootObject.SetActive(true);
        if(needRefresh) {
            RefreshCurrentList();
        }
    }


    void OnToggleChina(bool isOn) {
        if(isOn) {
            m_strChina.color = Color.black;
            ChangeList(0);
        }
        else {
            m_strChina.color = Color.white;
        }
    }
    
    void OnToggleUSA(bool isOn) {
        if(isOn) {
            m_strUsa.color = Color.black;
            ChangeList(1);
        }
        else {
            m_strUsa.color = Color.white;
        }
    }
    
    void OnToggleRussia(bool isOn) {
        if(isOn) {
            m_strRussia.color = Color.black;
            ChangeList(2);
        }
        else {
            m_strRussia.color = Color.white;
        }
    }
    
    void OnToggleUN(bool isOn) {
        if(isOn) {
            m_strUnited.color = Color.black;
            ChangeList(3);
        }
        else {
            m_strUnited.color = Color.white;
        }
    }
    
    void UnloadList() {
        m_contentList.UnloadList();
    }
    
    void ChangeList(int series) {
        
        if(m_currentListSeries != series) {
            m_currentListSeries = series;
            FillFighterList(m_currentListSeries);
        }
    }


    /// <summary>
    /// Keeps the series but sets -1 first so ChangeList's equality check does not skip the rebuild.
    /// </summary>
    void RefreshCurrentList() {
        int tmp = m_currentListSeries;
        m_currentListSeries = -1;
        ChangeList(tmp);
    }




    
    /// <summary>
    /// DynamicList calls this with a cell whose cellData is a Fighter; tapping the button opens
    /// FighterInfo in gallery mode for that fighter.
    /// </summary>
    GameObject CreateFighterUICell(GameObject parent, DynamicListCell cell) {
        GameObject obj = InstantiatePrefab(parent, "UI/Fighter/fighter_list_cell");
            
        Fighter fighter = cell.cellData as Fighter;
        float x = cell.x;
        float y = cell.y;
            
        float width = cell.width;
            
        FighterButton fighterButtonObj = new FighterButton();
        fighterButtonObj.SetInGallery(true);
        fighterButtonObj.Create(InstantiatePrefab(obj, "UI/Fighter/pan_btn_fighter"));
        fighterButtonObj.RefreshData(fighter);
        fighterButtonObj.SetButtonAction(delegate() {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data["fighter"] = fighter;
            data["op"] = GameOpType.Op_Gallery;
            SceneManager.Instance.PushScene("FighterInfo", null, data);
        });
        
        RectTransform trans = obj.GetComponent<RectTransform>();
        // The cell's x is its left edge, so half the width is added to place the cell by its
        // center.
        trans.anchoredPosition = new Vector2(x + width/2, y);
        return obj;
            
    }
    
    void FillFighterList(int series) {
        
        m_contentList.CreateCellUIFunc = CreateFighterUICell;
        m_contentList.ClearList();
        
        // The content height decides the spacing between the three rows.
        Rect viewport = m_scrollRect.content.rect;
        
        float height = viewport.height;
        
        float x = 0;

        // Cell size comes from the prefab template, so every cell has the same width and height.
        GameObject tpltObj = Britero.PrefabManager.Instance.GetPrefab("UI/Fighter/fighter_list_cell") as GameObject;
        float width = tpltObj.GetComponent<RectTransform>().rect.width;
        float cHeight = tpltObj.GetComponent<RectTransform>().rect.height;

        JsonData typeList = DataMgr.Instance.FighterType;
        List<Fighter> fighterList = new List<Fighter>();

        for (int i = 0; i < typeList.Count; ++i)
        {
            JsonData it = typeList[i];
            
            // Only types whose "series" matches are listed; each becomes a dummy fighter built
            // from its type id.
            if ((int)it["series"] != series)
                continue;

            string id = (string)it["id"];
            Fighter fighter = Fighter.MakeDummyFighter(id);

            fighterList.Add(fighter);
        }
        fighterList.Sort(Fighter.GallerySortFunc);

        // Rows sit at +rowOffset, 0 and -rowOffset, e.g. a 640-high content gives rows at 200, 0
        // and -200.
        float rowOffset = (height - 40) / 3;

        for (int i = 0, iEnd = fighterList.Count; i < iEnd; ++i )
        {
            
            // Fighters fill columns top, middle, bottom in list order: index 0 goes to the top, 1
            // to the middle, 2 to the bottom.
            int n = i % 3;
            float addHeight = 0;
            if(n == 0) {
                addHeight += rowOffset;
            }
            else if(n == 2) {
                addHeight -= rowOffset;
            }

            m_contentList.AddCell(fighterList[i], x, addHeight, width, cHeight);


            // A column ends after its third cell, so x moves on by one cell width.
            if (n == 2)
            {
                x += width;
            }
            else if (i == iEnd - 1)
            {
                
                // A last, partly filled column also moves x on, plus 10 of padding; with 7
                // fighters x ends at 3 × width + 10, while a full last column adds no padding.
                x += width;
                x += 10;
            }
        }
        
        // The final x becomes the content width, while the content height is kept as it was.
        m_contentList.EndFillList(new Vector2(x, m_scrollRect.content.sizeDelta.y));
    }
    
}
