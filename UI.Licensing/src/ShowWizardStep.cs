/*
 * A Prism event whose payload is the wizard step to show.
 */
using Prism.Events;

namespace UI.Licensing
{
    public class ShowWizardStep : PubSubEvent<Step>
    {
    }
}
