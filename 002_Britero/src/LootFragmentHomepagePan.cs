/*
 * Builds and drives the fragment home page. Create instantiates the prefab and caches its widgets.
 * RefreshData fills a scroll list with one cell per missile or engine key the player holds
 * fragments for, plus a reserve key read from server config, and selects the top cell.
 * RefreashFragment redraws the detail area for the selected item, with an owned or empty cell for
 * each fragment piece at fixed holder positions. Empty cells open an enemy list scene, fetching
 * owner data from the server first when it is not cached. OnCombine asks the server to combine
 * pieces, then refreshes either the detail area or the whole list.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Britero;
using LitJson;

/// <summary>
/// 碎片系统首页.
/// </summary>
public class LootFragmentHomepagePan
{
    private Image m_bgImage;
    /// <summary>
    /// The name text and image also show the engine name and icon when the engine filter is active,
    /// so they are not missile-only despite their names.
    /// </summary>
    private Text m_txtMissileName;
    private Image m_imgMissile;
    private ScrollRect m_scrollRect;
    private GameObject m_panDownIconTop;
    private GameObject m_panDownIconDown;
    /// <summary>
    /// Six star images in order; RefreashFragment enables the first rating of them and hides the
    /// rest, so a rating of 4 lights stars 1 to 4.
    /// </summary>
    private List<Image> m_imgStarList;
    /// <summary>
    /// Placeholder objects marking where fragment cells go; cells are parented to a holder's parent
    /// and copy its local position, so the holders only supply coordinates.
    /// </summary>
    private List<GameObject> m_holderList;
    /// <summary>
    /// Content height as laid out in the prefab, kept as the minimum height when the list is
    /// resized.
    /// </summary>
    private float m_contentHeight;

    private Scene m_scene;

    /// <summary>
    /// Current missile selection: the cell and the dummy missile it shows. A click passes the old
    /// pair to ChangeSelectState(false, ...) before switching.
    /// </summary>
    private MissileCellPan m_selectedMissileCellPan;
    private Missile m_selectedMissile;

    /// <summary>
    /// Engine counterpart of the missile selection fields, used the same way on the engine filter.
    /// </summary>
    private EquipmentCellPan m_selectedEngineCellPan;
    private Equipment m_selectedEngine;
    /// <summary>
    /// Filter last passed to RefreshData or RefreashFragment; OnCombine reads it to choose which
    /// selection and fragment table to use.
    /// </summary>
    private LootFragmentBaseScene.FilterType m_currentFilterType;

    /// <summary>
    /// Row rating-2 (engines) or fragmentCount-2 (missiles) maps piece index to holder index. For
    /// example, row 1 places three pieces in holders 0, 1 and 4, and row 3 uses holders 0 to 4.
    /// </summary>
    private readonly static int[][] FRAGMENT_COUNT_LIST = new int[][] {
                                                                        new int[] { 0,1,4 },
                                                                        new int[] { 0,1,4 },
                                                                        new int[] { 0,1,2,3 },
                                                                        new int[] { 0,1,2,3,4 }};

    /// <summary>
    /// Fragment cell objects made by the last RefreashFragment call, destroyed at the start of the
    /// next one so cells never pile up in the holders' parent.
    /// </summary>
    private List<GameObject> m_fragmentCellList;
    
    public GameObject ObjectInstance { get; set; }
    /// <summary>
    /// Must run before RefreshData, since every other method uses the widgets and lists set up
    /// here. Returns the instantiated root so the caller can place it.
    /// </summary>
    public GameObject Create(Scene scene)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/LootFragment/loot_fragment_homepage", true);
        m_bgImage = Scene.FindChildObject(ObjectInstance, "img_bg").GetComponent<Image>();
        m_txtMissileName = Scene.FindChildObject(ObjectInstance, "txt_missile_name").GetComponent<Text>();
        m_imgMissile = Scene.FindChildObject(ObjectInstance, "img_missile").GetComponent<Image>();
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panDownIconTop = Scene.FindChildObject(ObjectInstance, "pan_down_icon_top");
        m_panDownIconDown = Scene.FindChildObject(ObjectInstance, "pan_down_icon_down");

        m_imgStarList = new List<Image>();
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star1").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star2").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star3").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star4").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star5").GetComponent<Image>());
        m_imgStarList.Add(Scene.FindChildObject(ObjectInstance, "img_star6").GetComponent<Image>());

        m_holderList = new List<GameObject>();
        m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_missile1"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_missile2"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_missile3"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_missile4"));
        m_holderList.Add(Scene.FindChildObject(ObjectInstance, "holder_missile5"));

        // Read once, before any cells are added, so it reflects the empty prefab layout.
        m_contentHeight = m_scrollRect.content.rect.height;
        
        m_fragmentCellList = new List<GameObject>();
        return ObjectInstance;
    }

    /// <summary>
    /// Rebuilds the item list for the filter and reselects its top cell, which also redraws the
    /// detail area through RefreashFragment. Only the Missile and Engine filters do anything.
    /// </summary>
    public void RefreshData(LootFragmentBaseScene.FilterType filterType)
    {
        m_currentFilterType = filterType;
        PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;

        Dictionary<string, List<Fragment>> missileFragments = playerFragments.MissileFragments;
        Dictionary<string, List<Fragment>> engineFragments = playerFragments.EngineFragments;
        Dictionary<string, List<Fragment>> fragments = null;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            fragments = missileFragments;
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            fragments = engineFragments;
        }

       

        // Cells from a previous call are removed first; the selection fields are then overwritten
        // by the new default selection.
        Scene.RemoveAllChildren(m_scrollRect.content.gameObject);
        if (filterType == LootFragmentBaseScene.FilterType.Missile)
        {
          
            List<string> missileList = new List<string>(fragments.Keys);
            // The reserve item is always listed, even with no fragments held, so the list is never
            // empty on either filter.
            string reserveMissileKey = ((int)DataMgr.Instance.GameServerConfig["loot_reserve_missile_id"]).ToString();
            if (!missileList.Contains(reserveMissileKey))
            {
                missileList.Add(reserveMissileKey);
            }
            
            // Numeric sort key: the second character times 10000 plus the number from the third
            // character on. For "25003" that is 5*10000+3 = 50003. The first character is ignored,
            // and keys need at least three digits.
            missileList.Sort(delegate(string x, string y) {
   
                int xkey=int.Parse(x.Substring(1,1))*10000;
                int ykey = int.Parse(y.Substring(1, 1))*10000;

                xkey+= int.Parse(x.Substring(2));
                ykey+= int.Parse(y.Substring(2));

                // These two keys get 1000 added, so "25010" scores 50000+10+1000 = 51010 and sorts
                // after every other key with the same second digit and a three-digit tail (at most
                // 50999).
                if (x.Equals("25010") || x.Equals("24008"))
                {
                    xkey += 1000;
                }
                if (y.Equals("25010") || y.Equals("24008"))
                {
                    ykey += 1000;
                }
                
                if (xkey < ykey)
                {
                    return -1;
                }
                else if (xkey > ykey)
                {
                    return 1;
                }
                else {
                    return 0;
                }
            
            });
            
            // Cells stack downward from the top with a 10-unit gap; startHeight is the negative y
            // of the next cell's top edge.
            int deltHeight = 10;
            float startHeight = -deltHeight;
            int missileListCont=missileList.Count;
            // Walks from the highest sort key down, so the largest key appears at the top of the
            // list.
            for (int i = missileListCont - 1; i >= 0; i--)
            {
                MissileCellPan missileCellPan = new MissileCellPan();
                GameObject sceneObject = missileCellPan.Create(m_scene, m_scrollRect.content.gameObject);
                sceneObject.transform.GetRectTransform().anchorMin = new Vector2(.5f, 1f);
                sceneObject.transform.GetRectTransform().anchorMax = new Vector2(.5f, 1f);
                sceneObject.transform.GetRectTransform().pivot = new Vector2(.5f, 1f);

                sceneObject.transform.localPosition = new Vector3(0f, startHeight, 0f);
                // With a cell height of 120, the first cell sits at -10, the second at -140, the
                // third at -270; after n cells startHeight is -10 - n*130.
                startHeight -= (sceneObject.transform.GetRectTransform().rect.height + deltHeight);

                Missile missile = Missile.MakeDummyMissile(missileList[i]);
                // The callback closes over this iteration's cell and missile. Clicking the already
                // selected cell does nothing; otherwise the old cell is deselected, the new one
                // selected and the detail area redrawn.
                missileCellPan.RefreshData(missile, delegate() {
                    if (m_selectedMissileCellPan == missileCellPan)
                    {
                        return;
                    }
                    // Relies on a default selection existing, which the first loop pass always
                    // sets, since the list is never empty.
                    m_selectedMissileCellPan.ChangeSelectState(false, m_selectedMissile);

                    m_selectedMissileCellPan = missileCellPan;
                    m_selectedMissileCellPan.ChangeSelectState(true, missile);
                    m_selectedMissile = missile;
                    RefreashFragment(filterType);
                });
                // The first cell created is the top one, and it becomes the default selection so
                // the detail area is filled as soon as the list is built.
                if (i == missileListCont - 1)
                {
                    m_selectedMissileCellPan = missileCellPan;
                    m_selectedMissile = missile;
                    m_selectedMissileCellPan.ChangeSelectState(true, missile);
                    RefreashFragment(filterType);
                }


            }

            // Content height is the larger of the prefab height and the stacked height (10 +
            // n*(cell height + 10)), so a short list still fills the view.
            startHeight = m_contentHeight > -startHeight ? m_contentHeight : -startHeight;
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, startHeight);

            // Scrolls to the top, then hooks the top and bottom hint icons to scroll position.
            m_scrollRect.verticalNormalizedPosition = 1f;
            UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);
        }
        else if (filterType == LootFragmentBaseScene.FilterType.Engine)
        {
            List<string> engineList = new List<string>(fragments.Keys);
            string reserveEngineKey = ((int)DataMgr.Instance.GameServerConfig["loot_reserve_engine_id"]).ToString();
            if (!engineList.Contains(reserveEngineKey))
            {
                engineList.Add(reserveEngineKey);
            }
            // Engines use plain string order, not the numeric key used for missiles; the loop
            // below still puts the last key at the top.
            engineList.Sort();

            int deltHeight = 10;
            float startHeight = -deltHeight;
            int engineListCount=engineList.Count;
            // Same layout and selection logic as the missile branch, driven by the engine cell and
            // selection fields.
            for (int i = engineListCount - 1; i >= 0; i--)
            {
                EquipmentCellPan engineCellPan = new EquipmentCellPan();
                GameObject sceneObject = engineCellPan.Create(m_scene, m_scrollRect.content.gameObject);
                sceneObject.transform.GetRectTransform().anchorMin = new Vector2(.5f, 1f);
                sceneObject.transform.GetRectTransform().anchorMax = new Vector2(.5f, 1f);
                sceneObject.transform.GetRectTransform().pivot = new Vector2(.5f, 1f);

                sceneObject.transform.localPosition = new Vector3(0f, startHeight, 0f);
                startHeight -= (sceneObject.transform.GetRectTransform().rect.height + deltHeight);

                Equipment engine = Equipment.MakeDummyEquipment(engineList[i]);
                engineCellPan.RefreshData(engine, delegate() {
                    if (m_selectedEngineCellPan == engineCellPan)
                    {
                        return;
                    }
                    m_selectedEngineCellPan.ChangeSelectState(false, m_selectedEngine);

                    m_selectedEngineCellPan = engineCellPan;
                    m_selectedEngineCellPan.ChangeSelectState(true, engine);
                    m_selectedEngine = engine;
                    RefreashFragment(filterType);
                });
                if (i == engineListCount - 1)
                {
                    m_selectedEngineCellPan = engineCellPan;
                    m_selectedEngine = engine;
                    m_selectedEngineCellPan.ChangeSelectState(true, engine);
                    RefreashFragment(filterType);
                }
            }

            startHeight = m_contentHeight > -startHeight ? m_contentHeight : -startHeight;
            m_scrollRect.content.sizeDelta = new Vector2(m_scrollRect.content.sizeDelta.x, startHeight);

            m_scrollRect.verticalNormalizedPosition = 1f;
            UIUtils.SetScrollRrectListener(m_scrollRect, m_panDownIconTop, m_panDownIconDown, true);
        }
    }

    /// <summary>
    /// Redraws name, icon, background, stars and fragment cells for the current selection on the
    /// given filter. Needs a selection set by RefreshData.
    /// </summary>
    public void RefreashFragment(LootFragmentBaseScene.FilterType filterType)
    {
        m_currentFilterType = filterType;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            // Rating picks the background (index rating-2) and star count. The static fragment
            // value is the number of pieces that make up the missile.
            int rating = (int)m_selectedMissile.StaticData["rating"];
            int fragmentCount = (int)m_selectedMissile.StaticData["fragment"];

            m_bgImage.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[rating - 2]);
            m_txtMissileName.text = m_selectedMissile.GetName();
            m_txtMissileName.color = UIUtils.GetRatingColor(rating);
            m_imgMissile.sprite = UIUtils.GetMissileSprite(m_selectedMissile);
            m_imgMissile.SetNativeSize();

            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                m_imgStarList[i].enabled = (i < rating);
            }

            // Clears cells from the previous selection before laying out the new one.
            for (int i = 0; i < m_fragmentCellList.Count; i++)
            {
                UnityEngine.Object.Destroy(m_fragmentCellList[i]);
            }
            m_fragmentCellList.Clear();

            for (int i = 0; i < fragmentCount; i++)
            {
                // Chooses the holder for piece i from the row for this piece count; e.g. with 4
                // pieces, piece i goes to holder i.
                GameObject holderObject = m_holderList[FRAGMENT_COUNT_LIST[fragmentCount-2][i]];
                string missileKey=m_selectedMissile.MissileKey;
                // Piece key: "1" + the first two key characters + the 1-based piece number +
                // characters 3 and 4. Missile key "25010", piece 1 gives "1"+"25"+"1"+"10" =
                // "125110"; the third character is dropped.
                string	fragmentKey = "1" + missileKey.Substring(0,2) + (i + 1) + missileKey.Substring(3,2);
                PlayerFragments playerFragments=GameData.Instance.CurrentPlayerData.mPlayerFragments;
                List<Fragment> fragmentList=null;
                // The player's fragments are grouped by missile key; no entry means no piece of
                // this missile is held.
                if(playerFragments.MissileFragments.ContainsKey(m_selectedMissile.MissileKey)){
                    fragmentList=playerFragments.MissileFragments[m_selectedMissile.MissileKey];
                }
                Fragment fragment=fragmentList==null?null:PlayerFragments.GetFragmentByTypeId(fragmentList,fragmentKey);
              
                // A missing piece gets an empty cell whose click leads to the enemy list for that
                // piece; a held piece gets a cell showing its count.
                if (fragment == null)
                {
                    LootFragmentCellEmptyPan emptyPan = new LootFragmentCellEmptyPan();
                    GameObject newGO = emptyPan.Create(m_scene, holderObject.transform.parent.gameObject);
                    newGO.transform.localPosition = holderObject.transform.localPosition;

                    // fragmentKey, missileKey and fragmentList are declared inside the loop body,
                    // so each callback keeps the values of its own piece.
                    emptyPan.RefreshData(i + 1, delegate() {

                        // The type id of the first held piece of this item, or empty when none is
                        // held, is sent along as ownFragmentKey.
                        string ownFragmentKey = fragmentList == null ? string.Empty : fragmentList[0].TypeId;

                        Dictionary<string, List<FragmentOwner>> fragmentOwners= GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners;
                        // Owner data already cached for this piece lets the scene change at once;
                        // otherwise it is fetched first.
                        if (fragmentOwners.ContainsKey(fragmentKey))
                        {
                            Dictionary<string, object> sceneData = new Dictionary<string, object>();
                            sceneData["fragmentKey"] = fragmentKey;
                            sceneData["ownFragmentKey"] = ownFragmentKey;
                            sceneData["missileKey"] = missileKey;

                            Britero.SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", data: sceneData);

                        }
                        else
                        {

                            // The reply is merged into player data before the scene change, so the
                            // enemy list scene can read the owners from the cache.
                            HttpClient.GetFragmentOwner(ownFragmentKey,fragmentKey, delegate(JsonData jsonData) {

                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                                Dictionary<string, object> sceneData = new Dictionary<string, object>();
                                sceneData["fragmentKey"] = fragmentKey;
                                sceneData["ownFragmentKey"] = ownFragmentKey;
                                sceneData["missileKey"] = missileKey;
                                Britero.SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", data: sceneData);
                            });
                        }
                       
                    });

                    m_fragmentCellList.Add(newGO);
                    // Skips the owned-cell code below; the empty cell is already tracked for
                    // destruction.
                    continue;
                }
                LootFragmentCellPan cellPan = new LootFragmentCellPan();
                GameObject go = cellPan.Create(m_scene, holderObject.transform.parent.gameObject);
                go.transform.localPosition = holderObject.transform.localPosition;

                
                // Shows the piece number and how many of that piece the player holds.
                cellPan.RefreshMissileData(m_selectedMissile, i + 1, fragment.Num);
                m_fragmentCellList.Add(go);
            }
        }
        else if (filterType == LootFragmentBaseScene.FilterType.Engine)
        {
            // Engines take their piece count from the holder table row for the rating, not from
            // static data.
            int rating = (int)m_selectedEngine.StaticData["rating"];

            m_bgImage.sprite = UIUtils.GetUISprite(BlackmarketFighterResultScene.ImageBgList[rating - 2]);
            m_txtMissileName.text = m_selectedEngine.GetName();
            m_txtMissileName.color = UIUtils.GetRatingColor(rating);
            m_imgMissile.sprite = UIUtils.GetEquipmentIconSprite(m_selectedEngine);
            m_imgMissile.SetNativeSize();

            for (int i = 0; i < m_imgStarList.Count; i++)
            {
                m_imgStarList[i].enabled = (i < rating);
            }

            for (int i = 0; i < m_fragmentCellList.Count; i++)
            {
                UnityEngine.Object.Destroy(m_fragmentCellList[i]);
            }
            m_fragmentCellList.Clear();

            // Rating 2 or 3 gives 3 pieces, rating 4 gives 4, rating 5 gives 5.
            int fragmentCount = FRAGMENT_COUNT_LIST[rating - 2].Length;
            for (int i = 0; i < fragmentCount; i++)
            {
                GameObject holderObject = m_holderList[FRAGMENT_COUNT_LIST[rating - 2][i]];
                string engineKey = m_selectedEngine.EquipmentKey;
                // Same piece key scheme as for missiles, built from the engine key.
                string fragmentKey = "1" + engineKey.Substring(0, 2) + (i + 1) + engineKey.Substring(3, 2);
                PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
                List<Fragment> fragmentList=null;
                if (playerFragments.EngineFragments.ContainsKey(m_selectedEngine.EquipmentKey))
                {
                    fragmentList = playerFragments.EngineFragments[m_selectedEngine.EquipmentKey];
                }
                Fragment fragment = fragmentList == null ? null : PlayerFragments.GetFragmentByTypeId(fragmentList, fragmentKey);

                if (fragment == null)
                {

                    LootFragmentCellEmptyPan emptyPan = new LootFragmentCellEmptyPan();
                    GameObject newGO = emptyPan.Create(m_scene, holderObject.transform.parent.gameObject);
                    newGO.transform.localPosition = holderObject.transform.localPosition;
                    // Same flow as the missile empty cell, but the scene data carries engineKey
                    // instead of missileKey.
                    emptyPan.RefreshData(i + 1, delegate() {

                        string ownFragmentKey = fragmentList == null ? string.Empty : fragmentList[0].TypeId;
                        Dictionary<string, List<FragmentOwner>> fragmentOwners = GameData.Instance.CurrentPlayerData.mPlayerFragmentOwners.FragmentOwners;
                        if (fragmentOwners.ContainsKey(fragmentKey))
                        {
                            Dictionary<string, object> sceneData = new Dictionary<string, object>();
                            sceneData["fragmentKey"] = fragmentKey;
                            sceneData["ownFragmentKey"] = ownFragmentKey;
                            sceneData["engineKey"] = engineKey;
                            Britero.SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", data: sceneData);

                        }
                        else
                        {
                            
                            HttpClient.GetFragmentOwner(ownFragmentKey, fragmentKey, delegate(JsonData jsonData) {

                                GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
                                Dictionary<string, object> sceneData = new Dictionary<string, object>();
                                sceneData["fragmentKey"] = fragmentKey;
                                sceneData["ownFragmentKey"] = ownFragmentKey;
                                sceneData["engineKey"] = engineKey;
                                Britero.SceneManager.Instance.ChangeToScene("LootFragmentEnemyListScene", data: sceneData);
                            });

                        }
                    });

                    m_fragmentCellList.Add(newGO);
                    continue;
                }


                // Held engine piece: cell showing the piece number and count.
                LootFragmentCellPan cellPan = new LootFragmentCellPan();
                GameObject go = cellPan.Create(m_scene, holderObject.transform.parent.gameObject);
                go.transform.localPosition = holderObject.transform.localPosition;

                
                cellPan.RefreshEngineData(m_selectedEngine, i + 1, fragment.Num);
                m_fragmentCellList.Add(go);
            }
        }
    }

    /// <summary>
    /// Asks the server to combine the selected item's pieces, passing type through unchanged. It
    /// first checks that enough pieces are held, else shows a prompt and sends nothing.
    /// </summary>
    public void OnCombine(int type)
    {
        int fragmentCount = 0;
        List<Fragment> fragmentList = null;
        
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            // Required count matches the number of piece cells RefreashFragment lays out for this
            // item.
            fragmentCount = (int)m_selectedMissile.StaticData["fragment"];
            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            if (playerFragments.MissileFragments.ContainsKey(m_selectedMissile.MissileKey))
            {
                fragmentList = playerFragments.MissileFragments[m_selectedMissile.MissileKey];

            }
            
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            int rating = (int)m_selectedEngine.StaticData["rating"];
            fragmentCount = FRAGMENT_COUNT_LIST[rating - 2].Length;


            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            if (playerFragments.EngineFragments.ContainsKey(m_selectedEngine.EquipmentKey))
            {
                fragmentList = playerFragments.EngineFragments[m_selectedEngine.EquipmentKey];
          
            }
        }

        
        // Compares the number of entries held for the item with the required count; no entry at
        // all counts as not enough.
        if (fragmentList == null || fragmentList.Count < fragmentCount)
        {
            UIUtils.ShowPrompt(m_scene, "no_enough_fragment");    
            return;
        }

        string foreignKey = null;
        if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
        {
            foreignKey = m_selectedMissile.MissileKey;
        }
        else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
        {
            foreignKey = m_selectedEngine.EquipmentKey;
        }

        // The request is keyed by the missile or engine key of the current selection.
        HttpClient.CombineFragment(foreignKey, type, delegate(JsonData jsonData) {
            // Player data is updated from the reply before the success scene is pushed and before
            // the page is redrawn from it.
            GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);

            Dictionary<string, object> data = new Dictionary<string, object>();
            // Both selections are passed; the success scene gets the filter to tell which one
            // applies.
            data["currentFilterType"] = m_currentFilterType;
            data["selectedMissile"] = m_selectedMissile;
            data["selectedEngine"] = m_selectedEngine;
            Britero.SceneManager.Instance.PushScene("LootFragmentCombineSuccessScene", data: data);
      
            PlayerFragments playerFragments = GameData.Instance.CurrentPlayerData.mPlayerFragments;
            
            Dictionary<string, List<Fragment>> missileFragments = playerFragments.MissileFragments;
            Dictionary<string, List<Fragment>> engineFragments = playerFragments.EngineFragments;

            
            // If the item still has a fragment entry after combining, only the detail area is
            // redrawn. If the entry is gone, the list is rebuilt and the top item reselected,
            // since the current item may no longer be listed.
            if (m_currentFilterType == LootFragmentBaseScene.FilterType.Missile)
            {
                if (missileFragments.ContainsKey(m_selectedMissile.MissileKey))
                {
                    RefreashFragment(m_currentFilterType);
                }
                else {
                    RefreshData(m_currentFilterType);
                }
            }
            else if (m_currentFilterType == LootFragmentBaseScene.FilterType.Engine)
            {
                if (engineFragments.ContainsKey(m_selectedEngine.EquipmentKey))
                {
                    RefreashFragment(m_currentFilterType);
                }
                else {
                    RefreshData(m_currentFilterType);
                }
            }
        
        });
    }
}
