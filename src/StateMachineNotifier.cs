/*
 * Keeps one process-wide list of EnterStateNotify callbacks, shared by all callers through static
 * methods; Notify passes the given state to each in registration order.
 */
using UnityEngine;
using System.Collections.Generic;

public class StateMachineNotifier : MonoBehaviour 
{	
	public static void AddNotifier(EnterStateNotify notifier)
	{
		if( notifier == null )
		{
			return;
		}

		// Duplicates are skipped, so a callback registered twice still runs once per Notify.
		if( !notifiers.Contains( notifier) )
		{
			notifiers.Add( notifier );
		}
	}

	public static void RemoveNotifier(EnterStateNotify notifier)
	{
		if( notifier == null )
		{
			return;
		}

		if( notifiers.Contains( notifier) )
		{
			notifiers.Remove( notifier );
		}
	}

	public static void Notify(StateBase state)
	{
		notifiers.ForEach (n => n.Invoke (state));
	}

	static List<EnterStateNotify> notifiers = new List<EnterStateNotify>();
}
