/*
 * Container settings with a delete button and its description; it starts collapsed with a fixed
 * expander style.
 */
using UI.BusinessLogic.DisplayProperties;

namespace UI.BusinessLogic.Mapping
{
	public class ContainerDetailWithDelete : ContainerDetail
	{
		public ContainerDetailWithDelete()
		{
			IsExpanded = false;
			PreferedStyle = "NominalActualExpanderStyle";
		}

		public ButtonValue OnDelete { get; set; }
		public string DeleteDescription { get; set; }
	}
}
