/*
 * Keeps the player's quests per save slot for XML serialization: each UserIncendentsSlot holds
 * started, completed and failed lists. Started, Completed and Failed each return a new
 * IncendentsBySlot view naming one list; indexing that view by slot calls GetSlot. Reading any
 * slot therefore creates it, and it is then saved with the rest.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Survival.Incendent;

/// <summary>
/// The player's quests for each save slot: started, completed and failed, read as
/// Started[slot], Completed[slot], Failed[slot]. A slot not seen yet starts empty.
/// </summary>
[XmlType("current_user_incendents")]
public class CurrentUserIncendents
{
    [XmlElement("slot")]
    public List<UserIncendentsSlot> Slots = new List<UserIncendentsSlot>();

    /// <summary>
    /// The views are not serialized; only Slots reaches the XML.
    /// </summary>
    [XmlIgnore]
    public IncendentsBySlot Started => new IncendentsBySlot(this, 0);
    [XmlIgnore]
    public IncendentsBySlot Completed => new IncendentsBySlot(this, 1);
    [XmlIgnore]
    public IncendentsBySlot Failed => new IncendentsBySlot(this, 2);

    public UserIncendentsSlot GetSlot(int id)
    {
        // Find returns the first slot with this Id, so a later duplicate Id is never read.
        UserIncendentsSlot slot = Slots.Find(s => s.Id == id);
        if (slot == null)
        {
            // A missing slot is added empty, so a read never returns null.
            slot = new UserIncendentsSlot { Id = id };
            Slots.Add(slot);
        }
        return slot;
    }
}

public class UserIncendentsSlot
{
    [XmlAttribute("id")]
    public int Id;
    [XmlArray("started"), XmlArrayItem("incendent")]
    public List<Incendent> Started = new List<Incendent>();
    [XmlArray("completed"), XmlArrayItem("incendent")]
    public List<Incendent> Completed = new List<Incendent>();
    [XmlArray("failed"), XmlArrayItem("incendent")]
    public List<Incendent> Failed = new List<Incendent>();
}

/// <summary>
/// One of the three lists, indexed by save slot.
/// </summary>
public struct IncendentsBySlot
{
    private readonly CurrentUserIncendents owner;
    private readonly int listIndex;

    public IncendentsBySlot(CurrentUserIncendents owner, int listIndex)
    {
        this.owner = owner;
        this.listIndex = listIndex;
    }

    public List<Incendent> this[int slot]
    {
        get
        {
            UserIncendentsSlot s = owner.GetSlot(slot);
            // Index 0 gives Started, 1 gives Completed, and any other value gives Failed.
            return listIndex == 0 ? s.Started : listIndex == 1 ? s.Completed : s.Failed;
        }
    }
}
