namespace Calnotia.SmsApp;

public class Resource : _Microsoft.Android.Resource.Designer.ResourceConstant
{
	public Resource()
	{ }
}
