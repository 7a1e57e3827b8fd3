// Stands in for the NavSuite event mediator: subscribers' attributed handlers receive the published args' values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrimex.Navsuite.EventMediatorInterface;

namespace Torrimex.Navsuite.EventMediatorInterface
{
	[AttributeUsage(AttributeTargets.Method)]
	public class EventHandlerAttribute : Attribute
	{
		// onUiThread: the stand-in publishes on the UI thread only, so every handler already runs there.
		public EventHandlerAttribute(Type argsType, bool onUiThread = false)
		{
			ArgsType = argsType;
		}

		public Type ArgsType { get; private set; }
	}
}

namespace Torrimex.Navsuite.EventMediator
{
	public static class EventMediatorFacade
	{
		private static readonly List<object> _Subscribers = new List<object>();

		public static void Subscribe(object subscriber, bool onUiThread = false)
		{
			_Subscribers.Add(subscriber);
		}

		public static void Unsubscribe(object subscriber)
		{
			_Subscribers.Remove(subscriber);
		}

		public static void Publish(EventArgs args)
		{
			object[] values = args.GetType().GetFields().Select(field => field.GetValue(args)).ToArray();
			foreach (object subscriber in _Subscribers.ToArray())
			{
				foreach (MethodInfo method in subscriber.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					EventHandlerAttribute handler = (EventHandlerAttribute)Attribute.GetCustomAttribute(method, typeof(EventHandlerAttribute));
					if (handler != null && handler.ArgsType == args.GetType())
					{
						method.Invoke(subscriber, values);
					}
				}
			}
		}
	}
}
