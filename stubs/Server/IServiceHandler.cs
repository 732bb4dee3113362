// Stand-in server: one service, the requests under /<service>/.
namespace Server
{
    public interface IServiceHandler
    {
        /// <summary>
        /// action is the path after /<service>/ (e.g. "login", "res/text/zhHans.json"); body is the
        /// request body as text (empty for a GET). Null answers 404.
        /// </summary>
        Reply Handle(string action, string body);
    }
}
