/*
 * Keeps server config entries in a dictionary keyed by config type and rebuilt from a JSON array;
 * its lookups return null or 0 when a type is absent.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的通用设置列表信息
/// </summary>
public class SystemConfigList
{
    public SystemConfigList()
    {
        ConfigMap = new Dictionary<string, SystemConfig>();
    }

    public Dictionary<string, SystemConfig> ConfigMap { get; private set; }

    /// <summary>
    /// 刷新SystemConfig列表
    /// </summary>
    /// <param name="systemConfigs"></param>
    public void RefreshSystemConfigs(JsonData systemConfigs)
    {
        ConfigMap.Clear();
        for (int i = 0, count = systemConfigs.Count; i < count; i++)
        {
            JsonData systemConfigData = systemConfigs[i];
            SystemConfig systemConfig = new SystemConfig();
            systemConfig.Parse(systemConfigData);
            // Dictionary.Add throws an ArgumentException if two entries share a ConfigType.
            ConfigMap.Add(systemConfig.ConfigType, systemConfig);
        }
    }

    public SystemConfig GetConfig(string configType)
    {
        if(ConfigMap.ContainsKey(configType))
        {
             return ConfigMap[configType];
        }
        return null;
    }

    public int GetConfigInteger(string configType)
    {
        SystemConfig config = GetConfig(configType);
        // A missing config reads as 0, the same as an explicit zero, and PopupNotice treats both
        // as notice off.
        return config != null ? config.ConfigInteger : 0;
    }
}
