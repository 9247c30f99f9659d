/*
 * Records scheduled local notifications in a list without ever delivering them: Schedule stores
 * each one and returns it, Pending reads them back, and initialization completes at once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
	public class NullNotifications : ILocalNotificationServices, IService
	{
		IList<LocalGameNotification> _pending = new List<LocalGameNotification> ();

		public NullNotifications()
		{
		}

		public ILocalGameNotifiation Schedule (string title, string body, string image, DateTime time)
		{
			var notification = new LocalGameNotification (title, body, image, time);
			_pending.Add (notification);
			return notification;
		}

		public IEnumerable<ILocalGameNotifiation> Pending
		{
			get
			{
				// Reads the live list, so notifications scheduled later also appear.
				return _pending.Cast<ILocalGameNotifiation>();
			}
				
		}

		public ITask GetInitializer (IServiceResolver resolver)
		{
			return resolver.TaskFactory.FromEnumerableAction (Init);
		}

		IEnumerator Init ()
		{
			yield break;
		}
	}
}
