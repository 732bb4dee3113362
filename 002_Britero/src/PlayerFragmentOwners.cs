using System.Collections.Generic;
using LitJson;

/// <summary>
/// Players known to own a fragment, by fragment type id; filled from the last owner query.
/// </summary>
public class PlayerFragmentOwners
{
    public PlayerFragmentOwners()
    {
        FragmentOwners = new Dictionary<string, List<FragmentOwner>>();
    }

    public Dictionary<string, List<FragmentOwner>> FragmentOwners { get; private set; }

    public void RefreshFragmentOwners(JsonData fragmentOwners)
    {
        FragmentOwners.Clear();
        for (int i = 0; i < fragmentOwners.Count; i++)
        {
            FragmentOwner owner = new FragmentOwner();
            owner.Parse(fragmentOwners[i]);
            if (!FragmentOwners.ContainsKey(owner.TypeId))
            {
                FragmentOwners[owner.TypeId] = new List<FragmentOwner>();
            }
            FragmentOwners[owner.TypeId].Add(owner);
        }
    }
}
