/// <summary>
/// Derives from HOOPS_LICENSE without adding members, so it exposes the same KEY.
/// </summary>
public class VISUALIZE_LICENSE : HOOPS_LICENSE
{
}
