/*
 * Keeps one row of the cash award table: Create instantiates the row prefab under the given parent
 * and caches its two texts, and RefreshData writes a damage threshold and its cash reward into
 * them.
 */
using LitJson;
using Britero;
using UnityEngine;
using UnityEngine.UI;

public class LootCashAwardCell
{
    public GameObject ObjectInstance { get; private set; }
    private Text m_txtDamage;
    private Text m_txtCash;

    public GameObject Create(Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/LootCash/lootcash_award_cell");

        m_txtDamage = Scene.FindChildObject(ObjectInstance, "txt_damage").GetComponent<Text>();
        m_txtCash = Scene.FindChildObject(ObjectInstance, "txt_cash").GetComponent<Text>();

        return ObjectInstance;
    }

    public void RefreshData(int damage, int cash)
    {
        m_txtDamage.text = damage.ToString();
        m_txtCash.text = cash.ToString();
    }
}
