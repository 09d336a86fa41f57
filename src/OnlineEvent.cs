/*
 * Holds the state of one online event, read from a parsed hashtable, and links it to the event
 * mission whose name equals the event id.
 */
using System.Collections;

public class OnlineEvent
{
    private string m_id;
    private bool m_isOpen;
    private int m_hoursUntilOpen;
    private int m_hoursUntilClose;
    private Mission m_mission;

    public OnlineEvent()
    {
    }

    public string Id { get { return m_id; } }
    public bool IsOpen { get { return m_isOpen; } }
    public int HoursUntilOpen { get { return m_hoursUntilOpen; } }
    public int HoursUntilClose { get { return m_hoursUntilClose; } }
    public Mission Mission { get { return m_mission; } }

    public void FromHashtable(Hashtable data)
    {
        m_id = HashtableUtils.GetString(data, "id");
        m_isOpen = HashtableUtils.GetBool(data, "is_open");
        m_hoursUntilOpen = HashtableUtils.GetInt(data, "hours_until_open");
        m_hoursUntilClose = HashtableUtils.GetInt(data, "hours_until_close");

        // Find returns null when no event mission has a matching name, so Mission can be null
        // after loading.
        m_mission = Singleton<MissionManager>.Instance.eventMissions.Find(m => m.name == m_id);
    }
}
