#pragma warning disable 1591

namespace ValdeVio.Droid
{
	/// <summary>
	///  Wrapper class which provides access to the value of annotated fields in the layout files
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.1.111")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
#pragma warning restore 1591
