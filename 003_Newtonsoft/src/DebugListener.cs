/*
 * Mirrors each in-memory log entry to the Unity console and to a new Text row under the ScrollRect
 * content. It subscribes in Awake and unsubscribes in OnDestroy, so the callback does not outlive
 * this component.
 */
using Radiant.Boxes.Event;
using UnityEngine;
using UnityEngine.UI;

public class DebugListener : MonoBehaviour
{
    public Text debugInfoPrefab;
    ScrollRect _debugOutputPanel;

    // Use this for initialization
    void Awake()
    {
        _debugOutputPanel = GetComponent<ScrollRect>();
        MemLogger.Instance.OnEntryAddedCallback += OnLogEntryAdded;
    }

    void OnDestroy()
    {
        MemLogger.Instance.OnEntryAddedCallback -= OnLogEntryAdded;
    }

    void OnLogEntryAdded(LogEntry entry)
    {
        Debug.Log(entry.ToString());

        var text = Instantiate(debugInfoPrefab);
        text.transform.SetParent(_debugOutputPanel.content);
        text.transform.localScale = Vector3.one;
        text.text = entry.ToString();
    }

    public void ClearLog()
    {
        // Destroy is deferred to the end of the frame, so childCount and the child indices stay
        // stable while the loop runs.
        for (int i = 0; i < _debugOutputPanel.content.childCount; i++)
        {
            Destroy(_debugOutputPanel.content.GetChild(i).gameObject);
        }
    }
}
