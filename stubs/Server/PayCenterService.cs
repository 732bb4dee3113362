// Stand-in for the pay center (/pay/): the pay items from the recharge table, and payments that
// are never paid (no money moves here).
using System.IO;
using System.Text.Json.Nodes;

namespace Server
{
    public class PayCenterService : IServiceHandler
    {
        readonly string m_resourcesFolder;

        public PayCenterService(string resourcesFolder)
        {
            m_resourcesFolder = resourcesFolder;
        }

        public Reply Handle(string action, string body)
        {
            switch (action)
            {
                case "getPayItems": return Reply.Ok(new JsonObject { ["payItems"] = PayItems() });
                case "pay": return Reply.Ok(new JsonObject { ["paid"] = false });
            }
            return null;
        }

        /// <summary>Read at every request, from recharge_data's columns product_id, price, price_title, bucks.</summary>
        JsonArray PayItems()
        {
            string path = Path.Combine(m_resourcesFolder, "data", "recharge_data.json");
            JsonNode table = JsonNode.Parse(File.ReadAllText(path))["root"]["recharge_data"];
            var items = new JsonArray();
            foreach (JsonNode row in table.AsArray())
            {
                items.Add(new JsonObject
                {
                    ["productId"] = row["product_id"].DeepClone(),
                    ["price"] = row["price"].DeepClone(),
                    ["priceTitle"] = row["price_title"].DeepClone(),
                    ["bucks"] = row["bucks"].DeepClone(),
                });
            }
            return items;
        }
    }
}
