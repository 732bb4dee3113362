// Stand-in server: one HTTP answer.
using System.Text;
using System.Text.Json.Nodes;

namespace Server
{
    public class Reply
    {
        public int Status { get; private set; } = 200;
        public string ContentType { get; private set; }
        public byte[] Body { get; private set; }

        public static Reply Bytes(byte[] body, string contentType = "application/octet-stream")
        {
            return new Reply { Body = body, ContentType = contentType };
        }

        public static Reply Text(string text, string contentType = "text/plain; charset=utf-8")
        {
            return Bytes(Encoding.UTF8.GetBytes(text), contentType);
        }

        /// <summary>The app/user/pay center answer: {"error":0,"errorMsg":"","data":data}.</summary>
        public static Reply Ok(JsonNode data)
        {
            return Answer(0, "", data ?? new JsonObject());
        }

        /// <summary>{"error":code,"errorMsg":message,"data":null}.</summary>
        public static Reply Error(int code, string message)
        {
            return Answer(code, message, null);
        }

        static Reply Answer(int code, string message, JsonNode data)
        {
            var answer = new JsonObject { ["error"] = code, ["errorMsg"] = message, ["data"] = data };
            return Text(answer.ToJsonString(), "application/json; charset=utf-8");
        }

        public static Reply Status404()
        {
            return new Reply { Status = 404, Body = Encoding.UTF8.GetBytes("not found"), ContentType = "text/plain" };
        }
    }
}
