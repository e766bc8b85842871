// Stand-in for Holoville.HOTween.Tweener and Sequence: a tween is over on the frame after it is made (a looping one never ends).
using System;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly float duration;
		readonly TweenParms parms;

		internal Tweener(object target, float duration, TweenParms parms)
		{
			this.target = target;
			this.duration = duration;
			this.parms = parms;
		}

		// OnStart, every property to its end value, OnUpdate, then OnComplete unless the tween loops forever.
		// A yoyo of an even number of loops ends where it began.
		internal void Run()
		{
			var tweenEvent = new TweenEvent(this);
			Call(parms.onStart, tweenEvent);
			bool backToStart = parms.loopType == LoopType.Yoyo && parms.loops > 0 && parms.loops % 2 == 0;
			foreach (TweenParms.Property p in parms.properties)
				SetEndValue(p, backToStart);
			// OnUpdate runs once here, after the end values are set. HOTween calls it on every
			// update of the tween.
			Call(parms.onUpdate, tweenEvent);
			if (parms.loops >= 0)
				Call(parms.onComplete, tweenEvent);
		}

		void SetEndValue(TweenParms.Property p, bool backToStart)
		{
			Member member = Member.Find(target, p.name);
			if (member == null)
			{
				Debug.LogWarning("HOTween: " + target + " has no property or field named " + p.name);
				return;
			}
			object start = member.Get(target);
			object end = p.endValue;
			if (end is PlugVector3Path)
			{
				Vector3[] points = ((PlugVector3Path)end).points;
				if (points.Length == 0)
					return;
				end = points[points.Length - 1];
			}
			end = Convert(end, member.type);
			if (p.relative)
				end = Add(start, end);
			try
			{
				member.Set(target, backToStart ? start : end);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		static object Convert(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
				return value;
			if (value is IConvertible && type.IsPrimitive)
				return System.Convert.ChangeType(value, type);
			foreach (MethodInfo m in value.GetType().GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (m.Name == "op_Implicit" && m.ReturnType == type)
					return m.Invoke(null, new[] { value });
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
				if (m.Name == "op_Implicit" && m.ReturnType == type && m.GetParameters()[0].ParameterType.IsInstanceOfType(value))
					return m.Invoke(null, new[] { value });
			throw new ArgumentException("HOTween: cannot tween a " + type.Name + " to a " + value.GetType().Name);
		}

		static object Add(object a, object b)
		{
			if (a is Vector3)
				return (Vector3)a + (Vector3)b;
			if (a is Vector2)
				return (Vector2)a + (Vector2)b;
			if (a is float)
				return (float)a + (float)b;
			if (a is int)
				return (int)a + (int)b;
			throw new ArgumentException("HOTween: cannot add to a " + a.GetType().Name);
		}

		static void Call(Action<TweenEvent> callback, TweenEvent tweenEvent)
		{
			if (callback == null)
				return;
			try
			{
				callback(tweenEvent);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// A property or field of the target, public or not, looked up from its class down to its bases.
		class Member
		{
			public Type type;
			public Func<object, object> Get;
			public Action<object, object> Set;

			public static Member Find(object target, string name)
			{
				const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				for (Type t = target.GetType(); t != null; t = t.BaseType)
				{
					PropertyInfo property = t.GetProperty(name, flags);
					if (property != null && property.CanWrite && property.GetIndexParameters().Length == 0)
						return new Member { type = property.PropertyType, Get = property.GetValue, Set = property.SetValue };
					FieldInfo field = t.GetField(name, flags);
					if (field != null)
						return new Member { type = field.FieldType, Get = field.GetValue, Set = field.SetValue };
				}
				return null;
			}
		}
	}

	// Its tweens run on their own on the next frame.
	public class Sequence : ABSTweenComponent
	{
		readonly List<ABSTweenComponent> items = new List<ABSTweenComponent>();

		public void Append(ABSTweenComponent tween) { items.Add(tween); }
	}
}
