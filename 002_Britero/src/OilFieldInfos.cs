using System.Collections.Generic;
using LitJson;

/// <summary>
/// The states of all oil fields, by field id.
/// </summary>
public class OilFieldInfos
{
    public OilFieldInfos()
    {
        m_oilFieldInfoMap = new Dictionary<string, OilFieldInfo>();
    }

    private Dictionary<string, OilFieldInfo> m_oilFieldInfoMap;

    public void RefreshOilFieldInfos(JsonData oilFieldsAll)
    {
        m_oilFieldInfoMap.Clear();
        for (int i = 0; i < oilFieldsAll.Count; i++)
        {
            UpdateOilFieldInfos(oilFieldsAll[i]);
        }
    }

    /// <summary>
    /// Takes one field's state; a known field is parsed again in place, so holders of the object
    /// (the countdown scripts) see the change.
    /// </summary>
    public void UpdateOilFieldInfos(JsonData updateOilField)
    {
        string typeKey = (string)updateOilField["typeKey"];
        OilFieldInfo oilFieldInfo = GetOilFieldInfoByTypeKey(typeKey);
        if (oilFieldInfo == null)
        {
            oilFieldInfo = new OilFieldInfo();
            m_oilFieldInfoMap[typeKey] = oilFieldInfo;
        }
        oilFieldInfo.Parse(updateOilField);
    }

    public OilFieldInfo GetOilFieldInfoByTypeKey(string typeKey)
    {
        OilFieldInfo oilFieldInfo;
        m_oilFieldInfoMap.TryGetValue(typeKey, out oilFieldInfo);
        return oilFieldInfo;
    }
}
