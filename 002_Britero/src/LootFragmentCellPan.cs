using UnityEngine;
using UnityEngine.UI;
using Britero;

/// <summary>
/// A fragment the player owns, in its slot on the fragment page: the item's icon, the part number
/// and how many of that part the player has.
/// </summary>
public class LootFragmentCellPan
{
    private Image m_imgIcon;
    private Text m_txtPart;
    private Text m_txtNum;

    public GameObject ObjectInstance { get; private set; }

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootFragment/loot_fragment_cell");
        m_imgIcon = Scene.FindChildObject(ObjectInstance, "img_icon").GetComponent<Image>();
        m_txtPart = Scene.FindChildObject(ObjectInstance, "txt_part").GetComponent<Text>();
        m_txtNum = Scene.FindChildObject(ObjectInstance, "txt_num").GetComponent<Text>();
        return ObjectInstance;
    }

    public void RefreshMissileData(Missile missile, int part, int num)
    {
        m_imgIcon.sprite = UIUtils.GetMissileIconSprite(missile);
        RefreshPart(part, num);
    }

    public void RefreshEngineData(Equipment engine, int part, int num)
    {
        m_imgIcon.sprite = UIUtils.GetEquipmentIconSprite(engine);
        RefreshPart(part, num);
    }

    private void RefreshPart(int part, int num)
    {
        m_txtPart.text = string.Format(TextData.Instance["fragment_part"], part);
        m_txtNum.text = "x" + num;
    }
}
