/*
 * A singleton that plays a cinematic by instantiating a prefab under the Game object. It looks up
 * that prefab's "attacker" child and places a fighter mesh there. The fighter is either the
 * requested type or a random fighter from the player's lineup. m_actionObj and m_attacker are
 * shared across all methods. IsPlaying reports true from Play until Stop clears the root, and
 * ReplaceFighter swaps only the mesh under the attacker.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinematicPlayer
{
    // Static -------------------------------------------------------------------
    private static CinematicPlayer s_instance;

    public static CinematicPlayer Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new CinematicPlayer();
            }
            return s_instance;
        }
    }

    // Vars ---------------------------------------------------------------------
    private GameObject m_actionObj;
    private GameObject m_attacker;

    // Public Methods -----------------------------------------------------------
    public void Play(Britero.Scene scene, string prefabName, string fighterType = null)
    {
        m_actionObj = scene.InstantiatePrefab(Game.Instance.gameObject, prefabName, false);
        // When the prefab has no "attacker" child, attaching and removing fighters both do
        // nothing.
        m_attacker = Britero.Scene.FindChildObject(m_actionObj, "attacker");
        AttachFighter(scene, fighterType);
    }

    public bool IsPlaying()
    {
        return m_actionObj != null;
    }

    public void Stop()
    {
        // The attached fighter is removed before the cinematic root is destroyed, and the root is
        // then nulled so that IsPlaying turns false.
        RemoveFighter();
        if (m_actionObj != null)
        {
            GameObject.Destroy(m_actionObj);
            m_actionObj = null;
        }
    }

    public void ReplaceFighter(Britero.Scene scene, string fighterType)
    {
        RemoveFighter();
        AttachFighter(scene, fighterType);
    }

    /// <summary>
    /// Chooses uniformly among the lineup slots that hold a fighter id. With slots 0 and 3 filled,
    /// the candidates are [0, 3] and Random.Range(0, 2) picks one of them, since its integer upper
    /// bound is exclusive.
    /// </summary>
    private string GetRandomLineupFighterType()
    {
        PlayerLineupSlots lineup = GameData.Instance.MyPlayerData.mPlayerLineupSlots;
        var lineupSlots = lineup.LineupSlots;
        var lineupFighterIndices = new List<int>();
        for (int i = 0; i < lineupSlots.Count; ++i)
        {
            LineupSlot tmpSlot = lineupSlots[i];
            if (tmpSlot.FighterId != null && tmpSlot.FighterId != string.Empty)
            {
                lineupFighterIndices.Add(i);
            }
        }
        int listSize = lineupFighterIndices.Count;
        if (listSize <= 0)
        {
            // An empty lineup falls back to a fixed fighter key, the same one AttachFighter uses
            // as its fallback prefab.
            return "15032";
        }

        int rndIndex = Random.Range(0, listSize);
        string fighterId = lineupSlots[lineupFighterIndices[rndIndex]].FighterId;
        Fighter fighter = GameData.Instance.MyPlayerData.mPlayerFighters.GetFighterByObjId(fighterId);
        return fighter.FighterKey;
    }

    private void AttachFighter(Britero.Scene scene, string fighterKey)
    {
        if (m_attacker != null)
        {
            // A null key means a random lineup fighter is used.
            string fighterType = fighterKey == null ? GetRandomLineupFighterType() : fighterKey;
            string resID = (string)DataMgr.Instance.FighterType[fighterType]["res_id"];
            // A res_id of "-1" means the fighter type id is itself the resource id for the prefab
            // name.
            if (resID == "-1")
            {
                resID = fighterType;
            }
            //两个形状相同 外形不同的飞机
            string prefabName = "3d/fighter/fighter_" + resID;

            GameObject fighter = scene.InstantiatePrefab(m_attacker, prefabName, false);
            // If the chosen prefab fails to instantiate, the fixed fallback fighter prefab is used
            // in its place.
            if (fighter == null)
            {
                scene.InstantiatePrefab(m_attacker, "3d/fighter/fighter_15032", false);
            }
        }
    }

    private void RemoveFighter()
    {
        if (m_attacker != null)
        {
            Britero.Scene.RemoveAllChildren(m_attacker);
        }
    }

    /// <summary>
    /// Requires a fighter to be attached that has all three particle children, because each result
    /// is used without a null check.
    /// </summary>
    public void HideFighterParticles()
    {
        GameObject fighter_particle1 = Britero.Scene.FindChildObject(m_attacker, "fighter_particle1");
        GameObject fighter_particle2 = Britero.Scene.FindChildObject(m_attacker, "fighter_particle2");
        GameObject fighter_particle3 = Britero.Scene.FindChildObject(m_attacker, "fighter_particle3");

        fighter_particle1.SetActive(false);
        fighter_particle2.SetActive(false);
        fighter_particle3.SetActive(false);
    }
}
