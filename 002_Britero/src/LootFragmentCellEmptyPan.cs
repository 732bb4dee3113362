using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Britero;

/// <summary>
/// The slot of a fragment the player lacks: tapping it looks for whom to loot it from.
/// </summary>
public class LootFragmentCellEmptyPan
{
    private Button m_btnLoot;
    private Text m_txtPart;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootFragment/loot_fragment_cell_empty");
        m_btnLoot = Scene.FindChildObject(ObjectInstance, "btn_loot").GetComponent<Button>();
        m_txtPart = Scene.FindChildObject(ObjectInstance, "txt_part").GetComponent<Text>();
        return ObjectInstance;
    }

    public void RefreshData(int part, UnityAction action)
    {
        m_txtPart.text = string.Format(TextData.Instance["fragment_part"], part);
        Scene.AddButtonAction(m_btnLoot, action);
    }
}
