/*
 * Popup showing the result of a world boss fight: total damage dealt and PvP score gained. Both
 * values come from the data passed to Enter, and the confirm button pops the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using Britero;
using UnityEngine.UI;

public class WorldBossAwardScene : Britero.Scene
{
    public WorldBossAwardScene()
    {
        CacheGroupName = "worldBoss";
    }

    private Text m_txtAllOutputDamage;
    private Text m_txtGetPvpScore;
    private Button m_btnConfirm;

    public override GameObject Create()
    {
        CreateFromPrefab(Game.Instance.PopupCanvasObject, "UI/WorldBoss/world_boss_award");
        m_txtAllOutputDamage = FindChildObject("txt_all_output_damage").GetComponent<Text>();
        m_txtGetPvpScore = FindChildObject("txt_get_pvp_score").GetComponent<Text>();
        m_btnConfirm = FindChildObject("btn_confirm").GetComponent<Button>();
   
        Britero.Scene.AddButtonAction(m_btnConfirm, () =>
        {
            Britero.SceneManager.Instance.PopScene(true);
        });

        return RootObject;
    }

    public override void Enter(string option, Dictionary<string, object> data)
    {
        base.Enter(option, data);
        // data must hold "pvpAdded" as a boxed int and "damage" as a boxed long. Any other boxed
        // type makes these unboxing casts throw.
        var pvpAdd = (int)data["pvpAdded"];
        var damage = (long)data["damage"];
        m_txtAllOutputDamage.text = damage.ToString();
        m_txtGetPvpScore.text = pvpAdd.ToString();
    }
    public override void Exit()
    {
         // Leaving fires the animator's "out" trigger instead of calling base.Exit.
         act.SetTrigger("out");
    }
}
