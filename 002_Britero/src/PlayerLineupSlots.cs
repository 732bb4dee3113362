/*
 * Keeps the player's lineup slots as a list sorted by SlotIndex, plus a map from each slot's Id to
 * its position in that list. A refresh replaces the whole list. An update parses known ids in
 * place and adds new ones. Both re-sort and rebuild the map whenever a slot is added, so a lookup
 * by object id returns the slot at its current position.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 玩家的阵容。Callers index LineupSlots by slot position, so the list is kept in SlotIndex order.
/// </summary>
public class PlayerLineupSlots
{
    public PlayerLineupSlots()
    {
        LineupSlots = new List<LineupSlot>();
    }

    public List<LineupSlot> LineupSlots { get; private set; }

    public void RefreshLineupSlots(JsonData playerLineupSlots)
    {
        LineupSlots.Clear();
        for (int i = 0; i < playerLineupSlots.Count; i++)
        {
            LineupSlot lineupSlot = new LineupSlot();
            lineupSlot.Parse(playerLineupSlots[i]);
            LineupSlots.Add(lineupSlot);
        }
        SortAndRebuildLookupMap();
    }

    /// <summary>
    /// Known ids are parsed again in place, new ids are added.
    /// </summary>
    public void UpdatedLineupSlots(JsonData updatedLineupSlots)
    {
        for (int i = 0; i < updatedLineupSlots.Count; i++)
        {
            JsonData lineupSlotData = updatedLineupSlots[i];
            LineupSlot lineupSlot = GetLineupSlotByObjectId((string)lineupSlotData["id"]);
            if (lineupSlot != null)
            {
                lineupSlot.Parse(lineupSlotData);
            }
            else
            {
                lineupSlot = new LineupSlot();
                lineupSlot.Parse(lineupSlotData);
                LineupSlots.Add(lineupSlot);
                // Sorting and rebuilding inside the loop keeps the map valid for the next id
                // looked up in the same batch, since the sort can move slots that are already in
                // the list.
                SortAndRebuildLookupMap();
            }
        }
    }

    public LineupSlot GetLineupSlotByObjectId(string id)
    {
        int index;
        // Returns null for an id that was not in the last refresh or in any update since.
        if (m_lookupMap.TryGetValue(id, out index)) return LineupSlots[index];
        return null;
    }

    private void SortAndRebuildLookupMap()
    {
        LineupSlots.Sort((a, b) => a.SlotIndex.CompareTo(b.SlotIndex));
        m_lookupMap.Clear();
        for (int i = 0; i < LineupSlots.Count; i++)
        {
            m_lookupMap[LineupSlots[i].Id] = i;
        }
    }

    private Dictionary<string, int> m_lookupMap = new Dictionary<string, int>();
}
