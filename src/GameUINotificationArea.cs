/*
 * Stacks the three notification kinds vertically, the newest at y = 0 and older ones above it, by
 * listening to each note's Start and End events. Start moves the note to the front of the visible
 * list, End drops it and resets its y, and both then re-tween every visible note to its new height
 * offset.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameUINotificationArea : MonoBehaviour
{
    public GameUINotificationLore LoreNotification;
    public GameUINotificationText TextNotification;
    public GameUINotificationCommand CommandNotification;

    private List<GameUINotificationBase> _visibleNotifications = new List<GameUINotificationBase>();

    void Start()
    {
        LoreNotification.gameObject.SetActive(false);
        TextNotification.gameObject.SetActive(false);
        CommandNotification.gameObject.SetActive(false);

        RegisterNotification(TextNotification);
        RegisterNotification(LoreNotification);
        RegisterNotification(CommandNotification);
    }

    private void HandleNotificationStart(GameUINotificationBase note)
    {
        // Removing first keeps a note that is shown again while still visible from appearing twice
        // in the list.
        if(_visibleNotifications.Contains(note))
            _visibleNotifications.Remove(note);
        
        _visibleNotifications.Insert(0, note);
        TweenNotificationsToNewPositions();
    }

    private void HandleNotificationEnd(GameUINotificationBase note)
    {
        if(_visibleNotifications.Contains(note))
            _visibleNotifications.Remove(note);

        var noteLocalPos = note.transform.localPosition;
        // The y is reset so the next showing of this note starts from the base position.
        noteLocalPos.y = 0;
        note.transform.localPosition = noteLocalPos;
        TweenNotificationsToNewPositions();
    }

    private void TweenNotificationsToNewPositions()
    {
        GameUINotificationBase target = null;
        var yPos = 0f;
        for (int i = 0; i < _visibleNotifications.Count; i++)
        {
            target = _visibleNotifications[i];
            var targetLocalPos = _visibleNotifications[i].transform.localPosition;
            targetLocalPos.y = yPos;
            TweenPosition.Begin(target.gameObject, .1f, targetLocalPos);
            // Offsets accumulate in list order: with a 220-high lore note first and a command note
            // second, they get y = 0 and y = 220.
            yPos += target.GetNotificationHeight();
        }
    }

    private void RegisterNotification(GameUINotificationBase note)
    {
        // Unsubscribing first means a repeated registration does not add the handlers twice.
        UnregisterNotification(note);
        note.Start += HandleNotificationStart;
        note.End += HandleNotificationEnd;
    }

    private void UnregisterNotification(GameUINotificationBase note)
    {
        note.Start -= HandleNotificationStart;
        note.End -= HandleNotificationEnd;
    }

}
