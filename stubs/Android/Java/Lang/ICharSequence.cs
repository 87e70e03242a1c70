// Stand-in for java.lang.CharSequence, the text type Android views take.
using Android.Runtime;

namespace Java.Lang
{
	public interface ICharSequence : IJavaObject
	{
		int Length();
	}
}
