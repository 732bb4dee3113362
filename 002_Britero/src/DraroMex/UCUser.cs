using LitJson;

namespace DraroMex
{
    /// <summary>
    /// A user-center account as its login answer gives it:
    /// {"uid":N,"userName":"...","ticket":"...","sk":"..."}.
    /// </summary>
    public class UCUser
    {
        public JsonData Data { get; private set; }

        public int UID { get; private set; }

        public string UIDString { get { return UID.ToString(); } }

        public UCUser(JsonData data)
        {
            Data = data;
            UID = (int)data["uid"];
        }
    }
}
