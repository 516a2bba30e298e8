/*
 * Swap unwraps both cloud wrappers to their native GCloud pointers and returns Module1.CloudSwap's
 * int result unchanged.
 */
using System.Runtime.ExceptionServices;
using ZalviRio;
using ZalviRio.Cloud;

namespace ZalviRio.Cloud;

public partial class MGCloudStatic : IMGCloudStatic
{
	public virtual unsafe int Swap(IMGCloud Cloud1, IMGCloud Cloud2)
	{
		void* first = Cloud1.@get();
		GCloud* second = (GCloud*)Cloud2.@get();
		return Module1.CloudSwap((GCloud*)first, second);
	}
}
