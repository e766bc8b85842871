// Stand-in for Holoville.HOTween.TweenParms: the properties to tween, their end values, loops and callbacks.
using System;
using System.Collections.Generic;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal class Property
		{
			public string name;
			public object endValue;
			public bool relative;
		}

		internal readonly List<Property> properties = new List<Property>();
		internal int loops = 1;
		internal LoopType loopType;
		internal EaseType easeType;
		internal float delay;
		internal Action<TweenEvent> onStart;
		internal Action<TweenEvent> onUpdate;
		internal Action<TweenEvent> onComplete;

		public TweenParms Prop(string propertyName, object endValue) { return Prop(propertyName, endValue, false); }

		public TweenParms Prop(string propertyName, object endValue, bool isRelative)
		{
			properties.Add(new Property { name = propertyName, endValue = endValue, relative = isRelative });
			return this;
		}

		/// <summary>
		/// Ease and Delay are only stored, and Run in this stub ignores both. HOTween applies the
		/// easing curve and waits the delay before starting.
		/// </summary>
		public TweenParms Ease(EaseType easeType)
		{
			this.easeType = easeType;
			return this;
		}

		public TweenParms Delay(float delay)
		{
			this.delay = delay;
			return this;
		}

		public TweenParms Loops(int loops, LoopType loopType)
		{
			this.loops = loops;
			this.loopType = loopType;
			return this;
		}

		public TweenParms OnStart(Action<TweenEvent> callback)
		{
			onStart = callback;
			return this;
		}

		public TweenParms OnUpdate(Action callback) { return OnUpdate(e => callback()); }

		public TweenParms OnUpdate(Action<TweenEvent> callback)
		{
			onUpdate = callback;
			return this;
		}

		public TweenParms OnComplete(Action callback) { return OnComplete(e => callback()); }

		public TweenParms OnComplete(Action<TweenEvent> callback)
		{
			onComplete = callback;
			return this;
		}
	}
}
