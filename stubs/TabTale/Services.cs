// Stand-in for TabTale's framework: service start-up tasks and local notifications, as the game's Null* templates use them.
using System;
using System.Collections;
using System.Collections.Generic;

namespace TabTale
{
	public interface ITask
	{
	}

	public interface IService
	{
		ITask GetInitializer(IServiceResolver resolver);
	}

	public interface IServiceResolver
	{
		TaskFactory TaskFactory { get; }
	}

	public class TaskFactory
	{
		public ITask FromEnumerableAction(Func<IEnumerator> action)
		{
			return new EnumerableTask(action);
		}
	}

	public class EnumerableTask : ITask
	{
		public readonly Func<IEnumerator> action;

		public EnumerableTask(Func<IEnumerator> action)
		{
			this.action = action;
		}
	}

	public interface ILocalGameNotifiation
	{
	}

	public interface ILocalNotificationServices
	{
		ILocalGameNotifiation Schedule(string title, string body, string image, DateTime time);
		IEnumerable<ILocalGameNotifiation> Pending { get; }
	}

	public class LocalGameNotification : ILocalGameNotifiation
	{
		public LocalGameNotification(string title, string body, string image, DateTime time)
		{
		}
	}
}
