// Stand-in server: how it is started.
namespace Server
{
    public class ServerOptions
    {
        /// <summary>The app update state the app center answers: 0 none, 1 offered, 2 required.</summary>
        public int UpdateState { get; set; }

        /// <summary>The game's Resources folder (data/ tables, text/); null finds 002_Britero/Resources.</summary>
        public string ResourcesFolder { get; set; }

        /// <summary>
        /// Null: no resource update. Otherwise a folder laid out like Resources whose data/ and
        /// text/ files make the resource-update set; "" means ResourcesFolder itself.
        /// </summary>
        public string UpdateFolder { get; set; }
    }
}
