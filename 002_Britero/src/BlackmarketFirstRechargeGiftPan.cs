/*
 * Builds the first-recharge gift panel inside a given scene. Create instantiates the prefab under
 * a parent and caches the label, item anchor and claim button; it must run before the other
 * methods. RefreshData lays out reward cells from a server config string. It also wires the claim
 * button to request the award, update all player data and then run the caller's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using Britero;

public class BlackmarketFirstRechargeGiftPan
{
    private Scene m_scene;
    private GameObject m_strFirstAward;
    private GameObject m_holderItem;
    private Button m_btnGet;

    private GameObject ObjectInstance { get; set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        this.m_scene = scene;
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Blackmarket/blackmarket_first_recharge_gift");

        m_strFirstAward 	= Scene.FindChildObject(ObjectInstance,   "str_first_award");
        m_holderItem 		= Scene.FindChildObject(ObjectInstance,   "holder_item");
        m_btnGet 			= Scene.FindChildObject(ObjectInstance,   "btn_get").GetComponent<Button>();
        return ObjectInstance;
    }

    public void RefreshData(UnityAction callback)
    {
		// The config is comma-separated "type:count" pairs. Cell i is created next to the holder,
		// at x = holder x + i × holder width, so the rewards line up to the right.
		string awardStr = (string)DataMgr.Instance.GameServerConfig["first_pay_gift"];
		var datas = awardStr.Split(',');
		for(var i = 0; i < datas.Length; i++)
		{
			var str = datas[i].Split(':');
			string strType = str[0];
			int count = int.Parse(str[1]);
			var itemObj = UIUtils.CreateCellByType(m_scene, m_holderItem.transform.parent.gameObject, strType, count);
			itemObj.transform.localPosition = new Vector2(m_holderItem.transform.localPosition.x + i * m_holderItem.transform.GetComponent<RectTransform>().rect.width, m_holderItem.transform.localPosition.y);
		}
		
		PlayerInfo info = GameData.Instance.CurrentPlayerData.mPlayerInfo;
		int firstPayState = info.firstPayState;
		
		// Claiming is enabled only when firstPayState is 1.
		m_btnGet.interactable = firstPayState == 1;
		
		Scene.AddButtonAction(m_btnGet,
			()=>
			{
				HttpClient.GetFirstRechargeAward(
					(JsonData data)=>
					{
						GameData.Instance.CurrentPlayerData.UpdateAll(data);
						callback();
					});
			});
    }

    public void SetActive(bool isActive)
    {
        this.ObjectInstance.SetActive(isActive);
    }

    /// <summary>
    /// Leaves only the reward cells visible.
    /// </summary>
    public void HideUnused()
    {
        this.m_strFirstAward.gameObject.SetActive(false);
        this.m_btnGet.gameObject.SetActive(false);
    }
}
