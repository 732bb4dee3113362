using System.Collections;
using LitJson;
using Britero.Core;

/// <summary>
/// The game's texts by key, from the text table of the chosen language ("text/&lt;language&gt;", a
/// JSON object of key: text). A key the table lacks reads as "?key".
/// </summary>
public class TextData
{
    private static TextData s_instance;
    private JsonData m_texts;

    public static TextData Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new TextData();
            }
            return s_instance;
        }
    }

    public void loadText(Language language)
    {
        m_texts = Utils.LoadTextJsonFile(language.ToString());
    }

    public string this[string key]
    {
        get
        {
            if (m_texts != null && key != null && ((IDictionary)m_texts).Contains(key))
            {
                return (string)m_texts[key];
            }
            return "?" + key;
        }
    }
}
