namespace LannoTix.Core
{
    /// <summary>
    /// The library's Android resources (Platforms/Android/Resources), as an Android library build
    /// declares them; the constants come from the resource designer assembly.
    /// </summary>
    public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
    {
    }
}
