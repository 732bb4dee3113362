/*
 * Handles the visual side of one BattleFighter. It loads the fighter mesh under its slot node and
 * records the missile and attach nodes. It also drives the side-specific HP bar, plays one-shot
 * and looping effects, triggers animations, and tracks the displayed HP that feeds the group
 * total. The expected order is: set FighterSlot and FighterPrefabName, call LoadFighterMesh, then
 * CreateHpBar, then UpdateHpBarPos. Init must also run before damage is applied. Destroy releases
 * the mesh, the slot and all looping effects.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;

public class FighterPlayer
{
	// Vars ---------------------------------------------------------------------
    private BattleFighter m_battleFighter;
    private GameObject m_fighterSlotNode;
    private Animator m_fighterAnimator;

    /// <summary>
    /// Filled by LoadFighterMesh from the mesh children "node_g1" to "node_g4", in that order.
    /// </summary>
    public GameObject[] MissileSlots = new GameObject[4]; // 4个挂导弹的节点
    /// <summary>
    /// Cleared and refilled on each mesh load. Lookups go through GetAttachNode, which returns null
    /// for unknown names.
    /// </summary>
    private Dictionary<string, GameObject> m_attachNodes = new Dictionary<string, GameObject>();
    /// <summary>
    /// Keyed by "node:prefab", so a given effect runs at most once on a given node until it is
    /// stopped.
    /// </summary>
    private Dictionary<string, GameObject> m_loopEffects = new Dictionary<string, GameObject>();
    private Slider m_sliderHpBar;


    // Constructor
    public FighterPlayer(BattleFighter bf)
    {
        m_battleFighter = bf;
    }

    // Properties ---------------------------------------------------------------
    public int HpDisplay { get; set; }
    public string FighterPrefabName { get; set; }
    /// <summary>
    /// The setter also caches the slot's Animator. Setting null clears it, which turns animation
    /// and hurt-effect calls into no-ops.
    /// </summary>
    public GameObject FighterSlot 
    {
        get { return m_fighterSlotNode; }
        set
        {
            m_fighterSlotNode = value;
            m_fighterAnimator = m_fighterSlotNode == null ? null : m_fighterSlotNode.GetComponent<Animator>();
        }
    }
    public GameObject FighterMesh { get; set;}

    public GameObject HpBar { get; private set;}

    public void LoadFighterMesh()
    {
        // Returns early when a mesh already exists, so repeated calls do not create duplicates.
        if (FighterMesh != null)
            return;

        UnityEngine.Object fighterPrefab = Britero.PrefabManager.Instance.GetPrefab(FighterPrefabName);
        if (fighterPrefab == null)
        {
            // If the named prefab is not found, a fixed fallback fighter prefab is used.
            fighterPrefab = Britero.PrefabManager.Instance.GetPrefab("3d/fighter/fighter_15032");
        }

        GameObject fighterMesh = UnityEngine.Object.Instantiate(fighterPrefab) as GameObject;
        fighterMesh.SetActive(true);

        string fighterTypeId = m_battleFighter.FighterData.FighterTypeId;
        int big = (int)DataMgr.Instance.FighterType[fighterTypeId]["big"];
        // Fighter types flagged "big" are drawn at twice the normal scale.
        if (big == 1)
        {
            fighterMesh.transform.localScale = new Vector3(2, 2, 2);
        } 

        fighterMesh.transform.SetParent(FighterSlot.transform, false);
        // Side 0 goes on layer 9 and any other side on layer 10. The effect methods use the same
        // rule.
        Britero.Scene.SetLayer(fighterMesh, m_battleFighter.Side == 0 ? 9 : 10);
        FighterMesh = fighterMesh;

        // The slot node is moved to local z -200.
        FighterSlot.transform.localPosition = new Vector3(0, 0, -200);

        // gunslots
        for (int i = 0; i < 4; ++i)
        {
            // Missile slots come from the children named node_g1 to node_g4.
            GameObject gunSlot = Britero.Scene.FindChildObject(fighterMesh, "node_g" + (i + 1));
            MissileSlots[i] = gunSlot;
        }

        // attach nodes
        m_attachNodes.Clear();
        string[] attachNodeNames = { "node_a1", "node_a2", "node_b1", "node_b2", "node_c1", "node_c2", "node_d", "node_e1", "node_e2", "node_f" };
        for (int i = 0; i < attachNodeNames.Length; ++i)
            m_attachNodes.Add(attachNodeNames[i], Britero.Scene.FindChildObject(fighterMesh, attachNodeNames[i]));
        
    }

    public void CreateHpBar()
    {
        if (HpBar == null)
        {
            // Side 0 gets the "hp_bar" layout and other sides the mirrored "hp_bar_r". The null
            // check makes creation happen only once.
            HpBar = BattleManager.Instance.CreateSideUI(m_battleFighter.Side, m_battleFighter.Side == 0 ? "UI/Battle/hp_bar" : "UI/Battle/hp_bar_r");
            m_sliderHpBar = HpBar.GetComponentInChildren<Slider>();
            HpBar.SetActive(true);
            string fighterTypeId = m_battleFighter.FighterData.FighterTypeId;
            int big = (int)DataMgr.Instance.FighterType[fighterTypeId]["big"];
            if (big == 1)
            {
                // Big fighters get their HP bar at 1.5 times the normal scale.
                HpBar.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
            } 
            Text text = HpBar.GetComponentInChildren<Text>();
            text.text = GameUtils.GetNameByTypeId(m_battleFighter.FighterData.FighterTypeId);
            // The label shows the fighter type's name, coloured by its rating.
            text.color = UIUtils.GetRatingColor(m_battleFighter.FighterData.Rating);//获取不同名字显示的颜色rate
        }
    }

    /// <summary>
    /// Requires both the HP bar and a loaded mesh with "node_d".
    /// </summary>
    public void UpdateHpBarPos()
    {
        GameObject node_d = GetAttachNode("node_d");
        BattleManager.Instance.PlaceSideUIOnWorld(HpBar, m_battleFighter.Side, node_d.transform.position);
    }

    public GameObject GetAttachNode(string nodeName)
    {
        if (m_attachNodes.ContainsKey(nodeName))
            return m_attachNodes[nodeName];
        return null;
    }

    /// <summary>
    /// The effect plays only while the animator's base layer is in one of these four states. With
    /// no animator, nothing plays.
    /// </summary>
    public void PlayHurtEffect(string effectPrefabName, float duration, bool placeOnWorld = false)
    {
        if (m_fighterAnimator != null && (m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_flying")
            || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_hurt")
            || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_missile_hurt")
            || m_fighterAnimator.GetCurrentAnimatorStateInfo(0).IsName("fighter_evade")))
        {
            PlayEffect("node_d", effectPrefabName, duration, placeOnWorld);
        }
    }

    /// <summary>
    /// A null node does nothing. With placeOnWorld, the effect is parented to the battle scene root
    /// at the node's current world position, so it stays where it was spawned. Otherwise it becomes
    /// a child of the node and moves with it. In both cases it is destroyed after duration seconds.
    /// </summary>
    public static void PlayEffect3D(int side, GameObject node, string effectPrefabName, float duration, bool placeOnWorld = false)
    {
        if (node == null)
            return;

        BattleScene battleScene = BattleManager.Instance.mBattleScene;

        GameObject effectNode;
        if (placeOnWorld)
        {
            effectNode = battleScene.InstantiatePrefab(BattleManager.Instance.m_battleSceneRoot, "3d/effects/" + effectPrefabName, false);
            effectNode.transform.position = node.transform.position;
        }
        else
        {
            effectNode = battleScene.InstantiatePrefab(node, "3d/effects/" + effectPrefabName, false);
        }

        Britero.Scene.SetLayer(effectNode, side == 0 ? 9 : 10);
        UnityEngine.Object.Destroy(effectNode, duration);
    }

    public void PlayEffect(string attachNodeName, string effectPrefabName, float duration, bool placeOnWorld = false)
    {
        GameObject attachNode = GetAttachNode(attachNodeName);
        if (attachNode == null)
            return;
        PlayEffect3D(m_battleFighter.Side, attachNode, effectPrefabName, duration, placeOnWorld);
    }

    public void PlayEffectLoop(string attachNodeName, string effectPrefabName)
    {
        // For example, "node_e1:eff_flame". A second request with the same pair is ignored until
        // StopEffectLoop removes it.
        string nameKey = attachNodeName + ":" + effectPrefabName;
        if (m_loopEffects.ContainsKey(nameKey))
            return;

        GameObject attachNode = GetAttachNode(attachNodeName);
        if (attachNode == null)
            return;

        BattleScene battleScene = BattleManager.Instance.mBattleScene;
        GameObject effectNode = battleScene.InstantiatePrefab(attachNode, "3d/effects/" + effectPrefabName, false);
        Britero.Scene.SetLayer(effectNode, m_battleFighter.Side == 0 ? 9 : 10);
        // Looping effects get no timed destroy. They last until StopEffectLoop or Destroy.
        m_loopEffects.Add(nameKey, effectNode);
    }

    public void StopEffectLoop(string attachNodeName, string effectPrefabName)
    {
        string nameKey = attachNodeName + ":" + effectPrefabName;
        if (m_loopEffects.ContainsKey(nameKey))
        {
            UnityEngine.Object.Destroy(m_loopEffects[nameKey]);
            m_loopEffects.Remove(nameKey);
        }
    }

    public void PlayEngineAndSmokeEffect(float duration)
    {
        // Engine flames go on node_e1 and node_e2, and line effects on node_c1 and node_c2, all
        // lasting the same duration.
        PlayEffect("node_e1", "eff_flame", duration);
        PlayEffect("node_e2", "eff_flame", duration);
        PlayEffect("node_c1", "eff_line", duration);
        PlayEffect("node_c2", "eff_line", duration);
    }

    public void PlayAnimation(string trigger)
    {
        if (m_fighterAnimator != null)
            m_fighterAnimator.SetTrigger(trigger);
    }

    public void SkipCurrentAnimation()
    {
        if (m_fighterAnimator != null)
        {
            AnimatorStateInfo info = m_fighterAnimator.GetCurrentAnimatorStateInfo(0);
            // Replays the current base-layer state at normalised time 1, which jumps it to its
            // end.
            m_fighterAnimator.Play(info.nameHash, -1, 1f); // 设置下一帧要播放的时间
        }      
    }

    public void Destroy()
    {
        if (FighterMesh != null)
        {
            // The mesh is detached first because Object.Destroy takes effect later in the frame,
            // and detaching removes it from the slot at once.
            FighterMesh.transform.SetParent(null);
            UnityEngine.Object.Destroy(FighterMesh);
            FighterMesh = null;
        }
        // Going through the setter also clears the cached Animator.
        FighterSlot = null;
        m_attachNodes.Clear();

        foreach (GameObject node in m_loopEffects.Values)
            UnityEngine.Object.Destroy(node);
        m_loopEffects.Clear();
    }

    public void Init()
    {
        HpDisplay = m_battleFighter.FighterData.Hp;
    }

    /// <summary>
    /// Overkill is clamped. With 100 HP shown and 150 damage, HpDisplay becomes -50, validDamage
    /// becomes 150 + (-50) = 100 and HpDisplay is set to 0. The group total therefore drops by 100,
    /// not 150. The slider shows the remaining fraction of the fighter's full Hp, and CreateHpBar
    /// must have run so the slider exists.
    /// </summary>
    public void UpdateDisplayHp(int damage)
    {
        HpDisplay -= damage;
        int validDamage = damage;
        if (HpDisplay <= 0)
        {
            validDamage += HpDisplay;
            HpDisplay = 0;
        }
        m_battleFighter.FighterGroup.GroupPlayer.TotalDisplayHp -= validDamage;
        m_sliderHpBar.value = (float)HpDisplay / (float)m_battleFighter.FighterData.Hp;

        // The bar is placed again at "node_d" after each hit, the same way UpdateHpBarPos does.
        GameObject node_d = GetAttachNode("node_d");
        BattleManager.Instance.PlaceSideUIOnWorld(HpBar, m_battleFighter.Side, node_d.transform.position);
    }
}
