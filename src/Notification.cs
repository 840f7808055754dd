/*
 * Carries a message with its category, text, duration and an immediate-display flag; a default
 * Notification has Achievement type and zero duration.
 */
using UnityEngine;

public enum NotificationType
{
	Achievement = 0,
	Alert = 1,
	Loot = 2,
	Story = 3,
}

public struct Notification
{
	public NotificationType NotificationType;
	public string Message;
	public float Duration;
	public bool ShowImmediately;
}
