/*
 * One row of the blood war award table. Create instantiates the row prefab under a parent and
 * caches its six text labels, and RefreshData then writes numbers into those labels, so Create
 * must run before RefreshData.
 */
using UnityEngine;
using UnityEngine.UI;

public class BloodWarAwardCell
{
	private Text m_txtRanking;
    private Text m_txtCoins5;
    private Text m_txtCoins6;
    private Text m_txtCoins7;
    private Text m_txtCoins8;
    private Text m_txtCash;

    public GameObject ObjectInstance { get; private set; }

    /// <summary>
    /// Children are looked up by name, so the prefab needs every listed child with a Text
    /// component. The returned object is also kept in ObjectInstance so the caller can position it.
    /// </summary>
    public GameObject Create(Britero.Scene scene, GameObject parent)
    {
        ObjectInstance = scene.InstantiatePrefab(parent, "UI/Bloodwar/bloodwar_award_cell", true);

        m_txtRanking = Britero.Scene.FindChildObject(ObjectInstance, "txt_ranking").GetComponent<Text>();
        m_txtCoins5 = Britero.Scene.FindChildObject(ObjectInstance, "txt_coins5").GetComponent<Text>();
        m_txtCoins6 = Britero.Scene.FindChildObject(ObjectInstance, "txt_coins6").GetComponent<Text>();
        m_txtCoins7 = Britero.Scene.FindChildObject(ObjectInstance, "txt_coins7").GetComponent<Text>();
        m_txtCoins8 = Britero.Scene.FindChildObject(ObjectInstance, "txt_coins8").GetComponent<Text>();
        m_txtCash = Britero.Scene.FindChildObject(ObjectInstance, "txt_cash").GetComponent<Text>();

        return ObjectInstance;
    }

    /// <summary>
    /// Each value is shown with plain int.ToString, so index appears exactly as passed, with no
    /// offset added.
    /// </summary>
    public void RefreshData(int index, int coins5, int coins6, int coins7, int coins8, int cash)
    {
        m_txtRanking.text = index.ToString();
        m_txtCoins5.text = coins5.ToString();
        m_txtCoins6.text = coins6.ToString();
        m_txtCoins7.text = coins7.ToString();
        m_txtCoins8.text = coins8.ToString();
        m_txtCash.text = cash.ToString();
    }

}
