// Stand-in for Android.Graphics.Drawables (Mono.Android): images from the app's drawables and a
// drawable that shows one of several by the view's state (pressed or not).
using System.Collections.Generic;
using System.Linq;

namespace Android.Graphics.Drawables
{
	public partial class Drawable
	{
		/// <summary>Size in pixels on this screen.</summary>
		public virtual int IntrinsicWidth { get; }
		public virtual int IntrinsicHeight { get; }

		protected Drawable() { }

		internal Drawable(int width, int height)
		{
			IntrinsicWidth = width;
			IntrinsicHeight = height;
		}
	}

	public class StateListDrawable : Drawable
	{
		readonly List<KeyValuePair<int[], Drawable>> _states = new List<KeyValuePair<int[], Drawable>>();

		/// <summary>A null drawable is left out, as on a phone.</summary>
		public void AddState(int[] stateSet, Drawable drawable)
		{
			if (drawable != null)
				_states.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));
		}

		/// <summary>The drawable shown in the given state: the first whose states all hold.</summary>
		internal Drawable Current(params int[] state) => _states.FirstOrDefault(s => s.Key.All(state.Contains)).Value;

		public override int IntrinsicWidth => Current()?.IntrinsicWidth ?? -1;
		public override int IntrinsicHeight => Current()?.IntrinsicHeight ?? -1;
	}
}

namespace Android
{
	public static partial class Resource
	{
		public static class Attribute
		{
			public const int StatePressed = 16842919;
		}
	}
}
