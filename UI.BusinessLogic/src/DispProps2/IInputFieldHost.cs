/*
 * Declares a contravariant host that checks one component value and answers with a string.
 */
namespace UI.BusinessLogic.DispProps2
{
    public interface IInputFieldHost<in TComponentType>
    {
        string IsComponentValid(TComponentType componentValue);
    }

    
}
