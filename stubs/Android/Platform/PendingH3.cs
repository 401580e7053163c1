// Temporary: types H3 writes (Android.Graphics), until its work is merged.
namespace Android.Graphics { public partial class Typeface { } public partial struct Color { public static Color Transparent => default; } }
namespace Android.Graphics.Drawables { public partial class Drawable { } }
