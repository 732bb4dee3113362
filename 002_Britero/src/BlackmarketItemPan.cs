/*
 * Shows the black-market store as a vertical scrolling list of purchasable entries and drives
 * buying from it. BlackmarketItemPan instantiates the scroll view and keeps only the item or
 * gift-package purchase records that are still under their total purchase cap. It registers them
 * in a DynamicList, which is given CreateItemUICell to build each cell. Each cell is a
 * BlackmarketItemCellPan that renders name, description, limit counter and price; tapping one
 * makes it the single selected cell, whose record OnInforamtion and OnBuy act on. A successful
 * purchase merges the server response into player data, clears the selection, rebuilds the list
 * and restores the scroll offset.
 */
using LitJson;
using Britero;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One list cell. Create must run before RefreshData or ChangeSelectState, because it binds every
/// child widget those two methods write to.
/// </summary>
public class BlackmarketItemCellPan
{
    Button m_btnItem;
    Image m_imgBg;
    Text m_txtVip;
    GameObject m_holderItem, m_holderGift;
    Text m_strOnSaleTimeRemain, m_txtOnSaleTimeRemain;
    Text m_txtBuyLimit, m_txtTimesNow, m_txtTimesAll;
    Text m_txtName, m_txtDescription;
    Text m_strCoinUsed, m_txtCoinUsed;
    Text m_strOnSaleCoins, m_txtOnSaleCoins;
    ItemCellPan m_itemCellPan;

    Scene m_scene;

    /// <summary>
    /// Background and text tints used by ChangeSelectState for the unselected and selected looks.
    /// </summary>
    private static readonly Color defaultBlackColor = new Color(0, 0, 0, 0.7058824f);
    private static readonly Color defaultWhiteColor = new Color(1, 1, 1, 0.7058824f);
    private static readonly Color defaultBlueColor = new Color(0.2980392f, 0.9921569f, 0.9490196f, 1);
    private static readonly Color defaultRedColor = new Color(0.9882353f, 0.3568627f, 0.4980392f, 1);

    public GameObject ObjectInstance
    {
        get;
        private set;
    }

    /// <summary>
    /// Instantiates the cell prefab under parent and caches its child widgets by name, so the
    /// prefab's child names must match the strings below. It returns the new root so the caller can
    /// position it.
    /// </summary>
    public GameObject Create(Scene scene, GameObject parent)
    {
        m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_gift_cell");
        m_btnItem = ObjectInstance.GetComponent<Button>();
        m_imgBg = ObjectInstance.GetComponent<Image>();
        m_holderItem = Scene.FindChildObject(ObjectInstance, "holder_item");
        m_holderGift = Scene.FindChildObject(ObjectInstance, "holder_gift");
        m_txtVip = Scene.FindChildObject(ObjectInstance, "txt_vip").GetComponent<Text>();
        m_strOnSaleTimeRemain = Scene.FindChildObject(ObjectInstance, "str_on_sale_time_remain").GetComponent<Text>();
        m_txtOnSaleTimeRemain = Scene.FindChildObject(ObjectInstance, "txt_on_sale_time_remain").GetComponent<Text>();
        m_txtBuyLimit = Scene.FindChildObject(ObjectInstance, "txt_buy_limit").GetComponent<Text>();
        m_txtTimesNow = Scene.FindChildObject(ObjectInstance, "txt_times_now").GetComponent<Text>();
        m_txtTimesAll = Scene.FindChildObject(ObjectInstance, "txt_times_all").GetComponent<Text>();
        m_txtName = Scene.FindChildObject(ObjectInstance, "txt_name").GetComponent<Text>();
        m_txtDescription = Scene.FindChildObject(ObjectInstance, "txt_description").GetComponent<Text>();
        m_strCoinUsed = Scene.FindChildObject(ObjectInstance, "str_coin_used").GetComponent<Text>();
        m_txtCoinUsed = Scene.FindChildObject(ObjectInstance, "txt_coin_used").GetComponent<Text>();
        m_strOnSaleCoins = Scene.FindChildObject(ObjectInstance, "str_on_sale_coins").GetComponent<Text>();
        m_txtOnSaleCoins = Scene.FindChildObject(ObjectInstance, "txt_on_sale_coins").GetComponent<Text>();

        return ObjectInstance;
    }

    /// <summary>
    /// Fills the cell from one purchase record. The record's TypeKey selects a config row, and that
    /// row's id builds a display-only item. The item decides which purchase limit is shown and
    /// supplies the name and description.
    /// </summary>
    public void RefreshData(StoreItemBuy storeItemBuy, BlackmarketItemPan.PanType panType, UnityEngine.Events.UnityAction action = null)
    {
        // The tap handler is attached only when a callback is supplied.
        if (action != null)
        {
            Scene.AddButtonAction(m_btnItem, action);
        }

        int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;

        JsonData storeItem = DataMgr.Instance.ItemType[storeItemBuy.TypeKey];
        Item item = Item.MakeDummyItem((string)storeItem["id"]);
        // The item icon is created directly under the cell root and moved onto the placeholder's
        // local position; it is not parented to the placeholder.
        GameObject itemCellObj = UIUtils.CreateCellByType(m_scene, ObjectInstance, item.ItemKey, 1, true);
        itemCellObj.transform.localPosition = m_holderItem.transform.localPosition;

        // The sale countdown widgets are hidden on every refresh.
        m_strOnSaleTimeRemain.gameObject.SetActive(false);
        m_txtOnSaleTimeRemain.gameObject.SetActive(false);

        // The daily limit takes precedence: if an item has both a daily and a total limit, only
        // the daily counter is shown, which matches the order OnBuy checks them in.
        if (!item.HaveDailyBuyLimit() && !item.HaveTotalBuyLimit())
        {
            m_txtVip.gameObject.SetActive(false);
            m_txtBuyLimit.gameObject.SetActive(false);
            m_txtTimesNow.gameObject.SetActive(false);
            m_txtTimesAll.gameObject.SetActive(false);
        }
        else if (item.HaveDailyBuyLimit())
        {
            m_txtBuyLimit.gameObject.SetActive(true);
            m_txtTimesNow.gameObject.SetActive(true);
            m_txtTimesAll.gameObject.SetActive(true);

            int levelMin = item.GetDailyBuyVipMinLevel();
            // A minimum VIP level of zero means no VIP requirement, so the unlock hint is hidden.
            if (levelMin != 0)
            {
                m_txtVip.gameObject.SetActive(true);
                m_txtVip.text = string.Format(TextData.Instance["vip_level_to_unlock"], levelMin);
            }
            else
            {
                m_txtVip.gameObject.SetActive(false);
            }
            m_txtBuyLimit.text = TextData.Instance["today_buy_limit"];
            m_txtTimesNow.text = storeItemBuy.DailyBuy.ToString();
            // The counter reads as purchases so far, then a slash and the cap for the player's
            // current VIP level, for example 2 and /5.
            m_txtTimesAll.text = "/" + item.GetDailyLimitValueByVip(vip);
        }
        else if (item.HaveTotalBuyLimit())
        {
            m_txtBuyLimit.gameObject.SetActive(true);
            m_txtTimesNow.gameObject.SetActive(true);
            m_txtTimesAll.gameObject.SetActive(true);

            int levelMin = item.GetTotalBuyVipMinLevel();
            if (levelMin != 0)
            {
                m_txtVip.gameObject.SetActive(true);
                m_txtVip.text = string.Format(TextData.Instance["vip_level_to_unlock"], levelMin);
            }
            else
            {
                m_txtVip.gameObject.SetActive(false);
            }
            // Same layout as the daily branch, but counted against lifetime purchases and the
            // total cap.
            m_txtBuyLimit.text = TextData.Instance["total_buy_limit"];
            m_txtTimesNow.text = storeItemBuy.TotalBuy.ToString();
            m_txtTimesAll.text = "/" + item.GetTotalLimitValueByVip(vip);
        }

        m_txtName.text = GameUtils.GetNameByTypeId(item.ItemKey);
        m_txtDescription.text = item.GetDescription();

        m_txtCoinUsed.text = storeItemBuy.OriginalCoins.ToString();
        m_txtOnSaleCoins.text = storeItemBuy.Coins.ToString();
        // A discount exists when the current price differs from the original one. The original
        // price is then labelled as such, and the sale price is shown beside it.
        if (storeItemBuy.OriginalCoins != storeItemBuy.Coins)
        {
            m_strCoinUsed.text = TextData.Instance["ori_coins"];
            m_strOnSaleCoins.gameObject.SetActive(true);
            m_txtOnSaleCoins.gameObject.SetActive(true);
        }
        else
        {
            // Without a discount, the shown price rises with today's purchases and is capped. For
            // example, base 10 with 3 bought today and an increase of 5 gives 25, and a gold_max
            // of 20 clamps it to 20. OnBuy charges a single unit with the same formula, so the two
            // must stay in step.
            int goldIncrease = (int)storeItem["gold_increase"];
            int goldMax = (int)storeItem["gold_max"];
            int coins = storeItemBuy.Coins + storeItemBuy.DailyBuy * goldIncrease;
            coins = coins > goldMax ? goldMax : coins;
            m_txtCoinUsed.text = coins.ToString();

            m_strCoinUsed.text = TextData.Instance["coin_used"];
            m_strOnSaleCoins.gameObject.SetActive(false);
            m_txtOnSaleCoins.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Selected cells get a light background with black text. Unselected cells get the dark
    /// background, white text, blue price labels and the red original-price value.
    /// </summary>
    public void ChangeSelectState(bool isSelect)
    {
        if (isSelect)
        {
            m_imgBg.color = defaultWhiteColor;
            m_txtVip.color = Color.black;
            m_txtName.color = Color.black;
            m_txtDescription.color = Color.black;
            m_strOnSaleTimeRemain.color = Color.black;
            m_txtOnSaleTimeRemain.color = Color.black;
            m_txtBuyLimit.color = Color.black;
            m_txtTimesNow.color = Color.black;
            m_txtTimesAll.color = Color.black;
            m_strCoinUsed.color = Color.black;
            m_txtCoinUsed.color = Color.black;
            m_strOnSaleCoins.color = Color.black;
            m_txtOnSaleCoins.color = Color.black;
        }
        else
        {
            m_imgBg.color = defaultBlackColor;
            m_txtVip.color = Color.white;
            m_txtName.color = Color.white;
            m_txtDescription.color = Color.white;
            m_strOnSaleTimeRemain.color = Color.white;
            m_txtOnSaleTimeRemain.color = Color.white;
            m_txtBuyLimit.color = Color.white;
            m_txtTimesNow.color = Color.white;
            m_txtTimesAll.color = Color.white;
            m_strCoinUsed.color = defaultBlueColor;
            m_txtCoinUsed.color = defaultRedColor;
            m_strOnSaleCoins.color = defaultBlueColor;
            m_txtOnSaleCoins.color = Color.white;
        }
    }
}

/// <summary>
/// Owns one scrolling list of store entries, built either from item records or from gift-package
/// records according to PanType, and tracks which entry is selected.
/// </summary>
public class BlackmarketItemPan
{
    public enum PanType
    {
        ITEM,
        GIFTPACKAGE,
    }

    GameObject ObjectInstance
    {
        get;
        set;
    }

    ScrollRect m_scrollRect;

    GameObject m_panIconTop;
    GameObject m_panIconDown;

    Scene m_scene;
    PanType m_panType;
    /// <summary>
    /// The selected record and its cell are set together by the cell tap handler and cleared
    /// together by RefreshData and OnBuySuccess.
    /// </summary>
    StoreItemBuy m_storeItemBuySelected = null;
    BlackmarketItemCellPan m_blackmarketItemCellPanSelect = null;
    /// <summary>
    /// Receives each entry's position and data in FillItemList, and is given CreateItemUICell as
    /// its cell factory.
    /// </summary>
    DynamicList m_contentList = new DynamicList();

    /// <summary>
    /// Must run before RefreshData, since it binds the list to the scroll rect whose size
    /// FillItemList reads.
    /// </summary>
    public void Create(Scene scene, PanType panType)
    {
        m_scene = scene;
        m_panType = panType;
        ObjectInstance = scene.InstantiatePrefab(scene.RootObject, "UI/Blackmarket/blackmarket_scroll_rect");
        m_scrollRect = Scene.FindChildObject(ObjectInstance, "scroll_rect").GetComponent<ScrollRect>();
        m_panIconTop = Scene.FindChildObject(ObjectInstance, "pan_icon_top");
        m_panIconDown = Scene.FindChildObject(ObjectInstance, "pan_icon_down");

        m_contentList.SetScrollRect(m_scrollRect);
    }

    /// <summary>
    /// Drops the current selection because the cells are rebuilt. itemTypeKey names an entry the
    /// list should scroll to.
    /// </summary>
    public void RefreshData(string itemTypeKey = "")
    {
        m_storeItemBuySelected = null;
        m_blackmarketItemCellPanSelect = null;
        FillItemList(itemTypeKey);
    }

    public void SetActive(bool isActive)
    {
        ObjectInstance.SetActive(isActive);
    }

    public bool GetActive()
    {
        return ObjectInstance.activeInHierarchy;
    }

    /// <summary>
    /// Without a selection this shows a prompt. With one, it opens the info scene and passes the
    /// record together with OnBuySuccess, so a purchase made there also refreshes this list.
    /// </summary>
    public void OnInforamtion()
    {
        if (m_storeItemBuySelected == null)
        {
            var prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
            prompt.AddComponent<PromptUpdate>();
            prompt.SendMessage("init", TextData.Instance["please_select_a_item"]);
        }
        else
        {
            var datas = new System.Collections.Generic.Dictionary<string, object>();
            datas["m_storeItemBuySelected"] = m_storeItemBuySelected;
            datas["onSuccess"] = new HttpManager.SuccessHandler(OnBuySuccess);
            SceneManager.Instance.PushScene("BlackmarketGiftInfoScene", null, datas);
        }
    }

    /// <summary>
    /// Decides how to buy the selected record from its remaining allowance. buyLimit starts at 999,
    /// so an item with neither limit goes to the quantity picker. itemBuyNum then stays -1, so the
    /// VIP prompt cannot fire for it.
    /// </summary>
    public void OnBuy()
    {
        if (m_storeItemBuySelected == null)
        {
            var prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
            prompt.AddComponent<PromptUpdate>();
            prompt.SendMessage("init", TextData.Instance["please_select_a_item"]);
        }
        else
        {
            int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;

            JsonData storeItem = DataMgr.Instance.ItemType[m_storeItemBuySelected.TypeKey];
            Item item = Item.MakeDummyItem((string)storeItem["id"]);
            int itemBuyNum = -1;
            int buyLimit = 999;
            // Daily limit first, then total, matching the cell display; the remaining allowance is
            // the VIP cap minus purchases so far, e.g. cap 5 with 3 bought leaves 2.
            if (item.HaveDailyBuyLimit())
            {
                itemBuyNum = m_storeItemBuySelected.DailyBuy;
                buyLimit = item.GetDailyLimitValueByVip(vip) - itemBuyNum;
            }
            else if (item.HaveTotalBuyLimit())
            {
                itemBuyNum = m_storeItemBuySelected.TotalBuy;
                buyLimit = item.GetTotalLimitValueByVip(vip) - itemBuyNum;
            }

            //买了0 个，而且达到了限制条件，提示vip 不足
            if (buyLimit <= 0 && itemBuyNum == 0)
            {
                // A cap of zero with nothing bought means the player's VIP level allows none of
                // this item.
                UIUtils.ShowPrompt(m_scene, "no_enough_vip_level");
            }
            //买了非0 个，达到限制条件，提示该商品今日封顶
            else if (buyLimit <= 0)
            {
                var prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
                prompt.AddComponent<PromptUpdate>();
                prompt.SendMessage("init", TextData.Instance["can_not_buy_anymore_today"]);
            }
            else if (buyLimit > 1)
            {
                // With more than one unit allowed, the quantity scene receives the remaining
                // allowance as its maximum and reports back through OnBuySuccess.
                var datas = new System.Collections.Generic.Dictionary<string, object>();
                datas["m_storeItemBuySelected"] = m_storeItemBuySelected;
                datas["buyLimit"] = buyLimit;
                datas["onSuccess"] = new HttpManager.SuccessHandler(OnBuySuccess);
                SceneManager.Instance.PushScene("BlackmarketBuyCountScene", null, datas);
            }
            else
            {
                // Exactly one unit left: it is bought directly, at the rising, capped price that
                // the cell shows.
                int goldIncrease = (int)storeItem["gold_increase"];
                int goldMax = (int)storeItem["gold_max"];
                int coins = m_storeItemBuySelected.Coins + m_storeItemBuySelected.DailyBuy * goldIncrease;
                coins = coins > goldMax ? goldMax : coins;

                PlayerInfo playerInfo = GameData.Instance.CurrentPlayerData.mPlayerInfo;
                // If the player has too few coins, the top-up prompt opens with the required
                // amount and no request is sent.
                if (playerInfo.coins < coins)
                {
                    var datas = new System.Collections.Generic.Dictionary<string, object>();
                    datas["coinsNeeded"] = coins;
                    SceneManager.Instance.PushScene("BlackmarketNeedMoreCoinsScene", null, datas);
                }
                else
                {
                    // Requests one unit at the computed price. The response handler records the
                    // purchase and then runs OnBuySuccess.
                    HttpClient.BuyStoreItem(m_storeItemBuySelected.TypeKey, 1, coins, (JsonData data) =>
                    {
                        TalkingGameManager.OnPurchase(m_storeItemBuySelected.TypeKey, 1, coins);
                        OnBuySuccess(data);
                    });
                }
            }
        }
    }

    public void UnloadList()
    {
        m_contentList.UnloadList();
    }

    /// <summary>
    /// Clears the selection, merges the server response into player data and rebuilds the list. The
    /// scroll offsets are saved before the rebuild and written back after it. onValueChanged is
    /// then raised so listeners tied to the scroll position, such as the top and bottom indicators,
    /// see the restored values.
    /// </summary>
    void OnBuySuccess(JsonData jsonData)
    {
        m_storeItemBuySelected = null;
        m_blackmarketItemCellPanSelect = null;

        GameData.Instance.CurrentPlayerData.UpdateAll(jsonData);
        float horizontal = m_scrollRect.horizontalNormalizedPosition;
        float vertical = m_scrollRect.verticalNormalizedPosition;
        RefreshData();
        m_scrollRect.horizontalNormalizedPosition = horizontal;
        m_scrollRect.verticalNormalizedPosition = vertical;
        m_scrollRect.onValueChanged.Invoke(new Vector2(horizontal, vertical));

        var prompt = m_scene.InstantiatePrefab(m_scene.RootObject, "UI/Common/prompt");
        prompt.AddComponent<PromptUpdate>();
        prompt.SendMessage("init", TextData.Instance["buy_success"]);
    }

    /// <summary>
    /// Rebuilds the list content. An entry is kept when the last value in its
    /// vip_buy_num_total_limit is -1, meaning no cap, or while its total purchases are below that
    /// value. For example, "5,10,-1" keeps the entry forever, while "3,5" hides it once TotalBuy
    /// reaches 5.
    /// </summary>
    void FillItemList(string itemTypeKey = "")
    {
        m_contentList.CreateCellUIFunc = CreateItemUICell;
        m_contentList.ClearList();

        RectTransform rt = m_scrollRect.transform as RectTransform;
        Rect rect = rt.rect;
        float viewHeight = rect.height;
        // Cell size is read from the prefab asset, so every cell shares one width and height.
        GameObject cell = Britero.PrefabManager.Instance.GetPrefab("UI/Blackmarket/blackmarket_gift_cell") as GameObject;
        float cellWidth = cell.GetComponent<RectTransform>().rect.width;
        float cellHeight = cell.GetComponent<RectTransform>().rect.height;

        PlayerItems pi = GameData.Instance.CurrentPlayerData.mPlayerItems;
        List<StoreItemBuy> storeItemBuys;
        if (m_panType == PanType.ITEM)
        {
            PlayerStoreItemBuys psib = GameData.Instance.CurrentPlayerData.mPlayerStoreItemBuys;
            storeItemBuys = psib.StoreItemBuys;
        }
        else
        {
            PlayerStoreGiftPackageBuys psib = GameData.Instance.CurrentPlayerData.mPlayerStoreGiftPackageBuys;
            storeItemBuys = psib.StoreGiftPackageBuys;
        }

        List<StoreItemBuy> storeItemBuys2 = new List<StoreItemBuy>();
        int vip = GameData.Instance.CurrentPlayerData.mPlayerInfo.vip;
        for (int i = 0; i < storeItemBuys.Count; i++)
        {
            string type_key = storeItemBuys[i].TypeKey;
            string total_buy_num_total_limit = (string)DataMgr.Instance.ItemType[type_key]["vip_buy_num_total_limit"];
            string[] vip_buy_num_total_limit_res = total_buy_num_total_limit.Split(',');
            // The last comma-separated value is the cap used for filtering, whatever the player's
            // VIP level.
            int limitCount = int.Parse(vip_buy_num_total_limit_res[vip_buy_num_total_limit_res.Length - 1]);
            // Indexed by VIP level; a VIP level past the end of the table uses the last entry.
            int limitCountOfVip = vip < vip_buy_num_total_limit_res.Length ? int.Parse(vip_buy_num_total_limit_res[vip]) : limitCount;

            if (limitCount == -1)
            {
                storeItemBuys2.Add(storeItemBuys[i]);
            }
            else if (storeItemBuys[i].TotalBuy < limitCount)
            {
                storeItemBuys2.Add(storeItemBuys[i]);
            }
        }
        int maxCount = storeItemBuys2.Count;

        int verticalSpan = 0;

        // The content is tall enough for all cells but never shorter than the viewport. With 4
        // cells of height 100 and a viewport of 600, it stays 600.
        float contentHeight = maxCount * (cellHeight + verticalSpan) + verticalSpan;
        contentHeight = contentHeight > viewHeight ? contentHeight : viewHeight;

        float xx = 0;
        float yy = 0;
        float selectYy = 0;

        for (int i = 0; i < maxCount; ++i)
        {
            xx = 0;
            // Cells stack downward from the top, and y is the cell centre; with height 100 and no
            // spacing, cell 2 sits at -250.
            yy = -(i * (cellHeight + verticalSpan) + verticalSpan + cellHeight / 2);
            m_contentList.AddCell(storeItemBuys2[i], xx, yy, cellWidth, cellHeight, 0, 0.5f);

            // If several entries match, the last one wins. With no match, selectYy stays 0, which
            // is the top.
            if (storeItemBuys2[i].TypeKey.Equals(itemTypeKey))
            {
                selectYy = yy;
            }
        }

        var rtm = m_scrollRect.transform as RectTransform;
        float recH = rtm.rect.height;
        // Converts the chosen cell's centre into a normalized scroll value, where 1 is the top.
        // With content 1000, view 400 and centre -650: (-650 + 200) / (-1000 + 400) = 0.75, so the
        // value is 0.25, which is then clamped to the range 0 to 1.
        float verticalNormalizedPosition = 1 - ((selectYy + recH / 2) / (-contentHeight + recH));
        verticalNormalizedPosition = verticalNormalizedPosition < 0 ? 0 : (verticalNormalizedPosition > 1 ? 1 : verticalNormalizedPosition);

        // The content keeps its current width; only the height changes.
        m_contentList.EndFillList(new Vector2(m_scrollRect.content.sizeDelta.x, contentHeight), verticalNormalizedPosition);
        // Ties the top and bottom indicator objects to this scroll rect.
        UIUtils.SetScrollRrectListener(m_scrollRect, m_panIconTop, m_panIconDown);
    }

    /// <summary>
    /// Builds one cell's UI on request from the list. Tapping the cell that is already selected
    /// does nothing. Otherwise the previously selected cell is unhighlighted and this one becomes
    /// the selection, so at most one cell looks selected at a time.
    /// </summary>
    GameObject CreateItemUICell(GameObject parent, DynamicListCell cell)
    {
        float xx = cell.x;
        float yy = cell.y;

        GameObject cellObj = null;

        StoreItemBuy storeItemBuy = cell.cellData as StoreItemBuy;
        BlackmarketItemCellPan blackmarketItemCellPan = new BlackmarketItemCellPan();
        cellObj = blackmarketItemCellPan.Create(m_scene, parent);
        blackmarketItemCellPan.RefreshData(storeItemBuy, m_panType, () =>
        {
            if (m_blackmarketItemCellPanSelect == blackmarketItemCellPan)
            {
                return;
            }
            if (m_blackmarketItemCellPanSelect != null)
            {
                m_blackmarketItemCellPanSelect.ChangeSelectState(false);
                m_blackmarketItemCellPanSelect = blackmarketItemCellPan;
                m_blackmarketItemCellPanSelect.ChangeSelectState(true);
                m_storeItemBuySelected = storeItemBuy;
            }
            else
            {
                m_blackmarketItemCellPanSelect = blackmarketItemCellPan;
                m_blackmarketItemCellPanSelect.ChangeSelectState(true);
                m_storeItemBuySelected = storeItemBuy;
            }
        });
        // The position is the one stored for this cell in FillItemList.
        cellObj.transform.localPosition = new Vector2(xx, yy);

        return cellObj;
    }
}
