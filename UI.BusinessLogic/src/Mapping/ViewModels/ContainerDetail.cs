/*
 * Per-container display settings: expansion, clipping (on by default), style, and header and
 * visibility callbacks that ContainerDisplay invokes on each read.
 */
using System;

namespace UI.BusinessLogic.Mapping
{
	public class ContainerDetail
	{
		public ContainerDetail()
		{
			ClipContent = true;
		}
		public bool IsExpanded { get; set; }
		public bool ClipContent { get; set; }
		public string PreferedStyle { get; set; }
		public Func<string> HeaderString { get; set; }
		public Func<bool> IsVisible { get; set; }
		public bool AlwaysShow { get; set; }

		public Func<ContainerDetail> DeferredDisplaySource { get; set; }
	}
}
