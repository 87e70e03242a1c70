// Stand-in for android.util.AttributeSet: the XML attributes a view is inflated with.
namespace Android.Util
{
	public interface IAttributeSet : Android.Runtime.IJavaObject
	{
	}
}
