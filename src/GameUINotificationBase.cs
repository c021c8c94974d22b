/*
 * Base for stacked notifications: Show and Done toggle the object and raise Start or End; the
 * empty default delegates allow raising them without subscribers.
 */
using System;
using UnityEngine;

public class GameUINotificationBase : MonoBehaviour
{
    public Action<GameUINotificationBase> Start = delegate { };
    public Action<GameUINotificationBase> End = delegate { };

    public virtual float GetNotificationHeight()
    {
        return 80;
    }

    public void Show()
    {
        gameObject.SetActive(true);
        Start(this);
    }

    public void Done()
    {
        gameObject.SetActive(false);
        End(this);
    }
}
