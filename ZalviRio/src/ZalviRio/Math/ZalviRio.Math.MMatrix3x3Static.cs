namespace ZalviRio.Math
{
    /// <summary>
    /// <para>Set of static methods for MMatrix3x3</para>
    /// </summary>
    public partial class MMatrix3x3Static : IMMatrix3x3Static
    {
    }
}
