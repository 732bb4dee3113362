using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家拥有的碎片, grouped by the missile or engine they combine into.
/// </summary>
public class PlayerFragments
{
    public PlayerFragments()
    {
        MissileFragments = new Dictionary<string, List<Fragment>>();
        EngineFragments = new Dictionary<string, List<Fragment>>();
    }

    // Missile key -> owned fragments of that missile
    public Dictionary<string, List<Fragment>> MissileFragments { get; private set; }

    // Engine (armor equipment) key -> owned fragments of that engine
    public Dictionary<string, List<Fragment>> EngineFragments { get; private set; }

    public void RefreshFragment(JsonData fragmentSelfList)
    {
        MissileFragments.Clear();
        EngineFragments.Clear();
        for (int i = 0; i < fragmentSelfList.Count; i++)
        {
            Fragment fragment = new Fragment();
            fragment.Parse(fragmentSelfList[i]);
            AddFragment(fragment);
        }
    }

    public void UpdateFragment(JsonData updateFragmentSelfList)
    {
        // Known ids are parsed again in place, new ids are added.
        for (int i = 0; i < updateFragmentSelfList.Count; i++)
        {
            JsonData fragmentData = updateFragmentSelfList[i];
            Fragment fragment = GetFragmentById((string)fragmentData["id"]);
            if (fragment != null)
            {
                fragment.Parse(fragmentData);
            }
            else
            {
                fragment = new Fragment();
                fragment.Parse(fragmentData);
                AddFragment(fragment);
            }
        }
    }

    public void DeleteFragment(JsonData delFragmentSelfList)
    {
        for (int i = 0; i < delFragmentSelfList.Count; i++)
        {
            string id = (string)delFragmentSelfList[i]["id"];
            RemoveFragment(MissileFragments, id);
            RemoveFragment(EngineFragments, id);
        }
    }

    public static Fragment GetFragmentByTypeId(List<Fragment> fragmentList, string typeId)
    {
        for (int i = 0; i < fragmentList.Count; i++)
        {
            if (fragmentList[i].TypeId == typeId) return fragmentList[i];
        }
        return null;
    }

    /// <summary>
    /// The fragment's type id starts with its item type (see GameUtils.GetNameByTypeId), and the
    /// fragment table names the missile or engine it belongs to.
    /// </summary>
    private void AddFragment(Fragment fragment)
    {
        string typeId = fragment.TypeId;
        int type = int.Parse(typeId.Substring(0, typeId.Length - 4));
        string itemKey = (string)DataMgr.Instance.FragmentType[typeId]["id_missile"];

        // Fragments are missile fragments or armor (engine) fragments.
        Dictionary<string, List<Fragment>> fragments =
            type == (int)DataMgr.Instance.TypeData["missile_fragment"] ? MissileFragments : EngineFragments;

        if (!fragments.ContainsKey(itemKey))
        {
            fragments[itemKey] = new List<Fragment>();
        }
        fragments[itemKey].Add(fragment);
    }

    private Fragment GetFragmentById(string id)
    {
        foreach (List<Fragment> list in MissileFragments.Values)
        {
            foreach (Fragment fragment in list) if (fragment.Id == id) return fragment;
        }
        foreach (List<Fragment> list in EngineFragments.Values)
        {
            foreach (Fragment fragment in list) if (fragment.Id == id) return fragment;
        }
        return null;
    }

    // An item with no fragments left is dropped from the map, so ContainsKey tells if any remain.
    private static void RemoveFragment(Dictionary<string, List<Fragment>> fragments, string id)
    {
        foreach (string key in new List<string>(fragments.Keys))
        {
            List<Fragment> list = fragments[key];
            list.RemoveAll(f => f.Id == id);
            if (list.Count == 0)
            {
                fragments.Remove(key);
            }
        }
    }
}
