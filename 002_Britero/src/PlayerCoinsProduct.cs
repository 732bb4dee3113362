/*
 * Holds a list of string ids parsed from a JSON array; each Parse replaces the previous contents,
 * and Contains checks for an exact match.
 */
using LitJson;
using System.Collections.Generic;

public class PlayerCoinsProduct
{
    List<string> m_coinsProduct;

    public PlayerCoinsProduct()
    {
        m_coinsProduct = new List<string>();
    }

    public void Parse(JsonData data)
    {
        m_coinsProduct.Clear();

        for (int i = 0; i < data.Count; ++i)
        {
            m_coinsProduct.Add((string)data[i]);
        }
    }

    public bool Contains(string data)
    {
        return m_coinsProduct.Contains(data);
    }
}
